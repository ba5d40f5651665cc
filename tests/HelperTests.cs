/*
 * Tests WaveWriter's header for each of its three format presets, its exception for a path that
 * cannot be opened, the A-law encoder and μ-law decoder on known values, and the Windows message
 * beep.
 */
using System;
using System.IO;
using DorvoRix;
using g711audio;
using PeltaRel.Sys;
using Xunit;

public class HelperTests
{
    [Theory]
    [InlineData("SetFormatToAlowMono64", 6, 1, 8000, 8)]
    [InlineData("SetFormatToPCMMono128", 1, 1, 16000, 16)]
    [InlineData("SetFormatToPCMStereo256", 1, 2, 32000, 16)]
    public void WaveWriterWritesTheFormat(string setFormat, short audioFormat, short channels, int byteRate, short bits)
    {
        WaveWriter writer = new WaveWriter();
        // The preset is called by name, so each data row selects one.
        typeof(WaveWriter).GetMethod(setFormat).Invoke(writer, null);
        byte[] data = new byte[64];
        new Random(1).NextBytes(data);
        string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "w.wav");
        BinaryWriter bw;
        // Header plus the first 24 bytes now, the other 40 through WriteData; the header records
        // all 64.
        writer.Write(data, path, data.Length, 24, out bw);
        writer.WriteData(data[24..], ref bw, 40);
        bw.Close();

        byte[] wav = File.ReadAllBytes(path);
        // Tags at offsets 0, 8 ("WAVE" then "fmt ") and 36.
        Assert.Equal("RIFFWAVEfmt data", System.Text.Encoding.ASCII.GetString(wav, 0, 4) + System.Text.Encoding.ASCII.GetString(wav, 8, 8) + System.Text.Encoding.ASCII.GetString(wav, 36, 4));
        // The RIFF size covers everything after its own 8 bytes.
        Assert.Equal(wav.Length - 8, BitConverter.ToInt32(wav, 4));
        Assert.Equal(audioFormat, BitConverter.ToInt16(wav, 20));
        Assert.Equal(channels, BitConverter.ToInt16(wav, 22));
        Assert.Equal(8000, BitConverter.ToInt32(wav, 24));
        // 8000 × channels × bits / 8, for stereo 8000 × 2 × 2 = 32000.
        Assert.Equal(byteRate, BitConverter.ToInt32(wav, 28));
        // Block align: bytes per sample frame, for stereo 2 × 16 / 8 = 4.
        Assert.Equal(channels * bits / 8, BitConverter.ToInt16(wav, 32));
        Assert.Equal(bits, BitConverter.ToInt16(wav, 34));
        Assert.Equal(data.Length, BitConverter.ToInt32(wav, 40));
        Assert.Equal(data, wav[44..]);
    }

    [Fact]
    public void WaveWriterThrowsWhenTheFileCannotBeOpened()
    {
        WaveWriter writer = new WaveWriter();
        writer.SetFormatToPCMMono128();
        BinaryWriter bw;
        string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "missing", "w.wav");
        // The missing directory makes opening the file throw.
        Assert.Throws<DirectoryNotFoundException>(() => writer.Write(new byte[2], path, 2, 2, out bw));
    }

    [Fact]
    public void ALawEncoderEncodesLittleEndian16BitPcm()
    {
        // 0, -1, 256, 1000, 32767 and -32768, then an odd byte that is left out.
        byte[] pcm = { 0x00, 0x00, 0xFF, 0xFF, 0x00, 0x01, 0xE8, 0x03, 0xFF, 0x7F, 0x00, 0x80, 0x12 };
        // 13 bytes give six encoded bytes, one per whole sample.
        Assert.Equal(new byte[] { 0xD5, 0x55, 0xC5, 0xFA, 0xAA, 0x2A }, ALawEncoder.ALawEncode(pcm));
    }

    [Fact]
    public void MuLawDecoderDecodesTo16BitPcm()
    {
        byte[] pcm;
        // Five codes decode to five 16-bit samples, ten bytes.
        MuLawDecoder.MuLawDecode(new byte[] { 0x00, 0x80, 0xFF, 0x7F, 0xF0 }, out pcm);
        // -32124, 32124, 0, 0 and 120, low byte first.
        Assert.Equal(new byte[] { 0x84, 0x82, 0x7C, 0x7D, 0, 0, 0, 0, 0x78, 0 }, pcm);
    }

    [Fact]
    public void MessageBeepPlaysTheSystemsBeep()
    {
        Assert.True(Win32.MessageBeep(BeepType.OK));
    }
}
