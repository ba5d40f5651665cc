/*
 * xUnit tests drive NorvivexMP3Converter end to end on WAV files written by the project's
 * WaveWriter into a temporary directory. They check the MP3 output and its path, mono detection,
 * error reporting, chunk skipping, reported settings, events and container disposal. BE_CONFIG's
 * marshalled size and Mp3Writer's chunked encoding are tested directly. xUnit creates a new
 * instance for each test, so each test gets its own directory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using DorvoRix;
using PeltaRel;
using PeltaRel.Lame;
using PeltaRel.MMedia.Mp3;
using WaveLib;
using Xunit;

public class ConverterTests
{
    private readonly string dir = Directory.CreateTempSubdirectory().FullName;

    /// <summary>
    /// Writes 2 seconds of a 440 Hz tone, 16-bit at 8000 Hz, with the project's WaveWriter.
    /// </summary>
    private static byte[] MakeWav(string path, bool stereo)
    {
        int channels = stereo ? 2 : 1;
        // 2 seconds × 8000 samples × 2 bytes × channels: 32000 bytes mono, 64000 stereo.
        byte[] data = new byte[2 * 8000 * 2 * channels];
        for (int i = 0; i < data.Length / 2; i++)
        {
            // Integer division by channels gives both samples of a stereo frame the same value.
            short s = (short)(10000 * Math.Sin(2 * Math.PI * 440 * (i / channels) / 8000.0));
            // Low byte first, as 16-bit PCM in WAV is little-endian.
            data[2 * i] = (byte)s;
            data[2 * i + 1] = (byte)(s >> 8);
        }
        WaveWriter writer = new WaveWriter();
        if (stereo)
            writer.SetFormatToPCMStereo256();
        else
            writer.SetFormatToPCMMono128();
        BinaryWriter bw;
        // The third argument is the data size put in the header and the fourth the bytes written
        // now; here both are the whole data.
        writer.Write(data, path, data.Length, data.Length, out bw);
        // Closing flushes the writer before the file is read back.
        bw.Close();
        return File.ReadAllBytes(path);
    }

    private string Wav(string name, bool stereo = false)
    {
        string path = Path.Combine(dir, name);
        MakeWav(path, stereo);
        return path;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ConvertsWavToMp3AtTheGivenPath(bool stereo)
    {
        string mp3 = Path.Combine(dir, "out.mp3");
        string error;
        // The error text becomes the assertion's message if the conversion fails.
        Assert.True(new NorvivexMP3Converter().ConvertToMp3(Wav("a.wav", stereo), mp3, out error), error);
        byte[] bytes = File.ReadAllBytes(mp3);
        // An MP3 frame's sync bits, and about 2 seconds at 8 kbit/s.
        Assert.Equal(0xFF, bytes[0]);
        // 0xFF and the top three bits of the next byte are the 11 set sync bits.
        Assert.Equal(0xE0, bytes[1] & 0xE0);
        // 2 s at 8 kbit/s is 16000 bits, or 2000 bytes; the range leaves room for frame overhead.
        Assert.InRange(bytes.Length, 1800, 2600);
    }

    [Fact]
    public void ConvertsWavToMp3BesideIt()
    {
        string error;
        string mp3 = new NorvivexMP3Converter().ConvertToMp3(Wav("b.wav"), out error);
        // The one-argument overload writes beside the WAV, swapping the extension: b.wav becomes
        // b.mp3.
        Assert.Equal(Path.Combine(dir, "b.mp3"), mp3);
        Assert.True(File.Exists(mp3));
    }

    [Fact]
    public void TellsWhetherWavIsMono()
    {
        NorvivexMP3Converter converter = new NorvivexMP3Converter();
        string error;
        Assert.True(converter.CheckFormatIsMono(Wav("m.wav"), out error));
        Assert.False(converter.CheckFormatIsMono(Wav("s.wav", true), out error));
        // Only the last call's error is checked; after a success it is empty.
        Assert.Equal("", error);
    }

    [Fact]
    public void ReportsFilesThatAreNoWav()
    {
        string text = Path.Combine(dir, "x.wav");
        File.WriteAllText(text, "not a wave file");
        string error;
        // A text file and a missing path must both give an error from each call.
        foreach (string path in new[] { text, Path.Combine(dir, "missing.wav") })
        {
            new NorvivexMP3Converter().CheckFormatIsMono(path, out error);
            Assert.NotEqual("", error);
            Assert.False(new NorvivexMP3Converter().ConvertToMp3(path, Path.Combine(dir, "x.mp3"), out error));
            Assert.NotEqual("", error);
        }
    }

    [Fact]
    public void RefusesInputThatIsNot16BitPcm()
    {
        string path = Path.Combine(dir, "c.wav");
        byte[] wav = MakeWav(path, false);
        // Offset 20 is the format tag (3: float), offset 34 the bits per sample.
        foreach (int offset in new[] { 20, 34 })
        {
            byte[] changed = (byte[])wav.Clone();
            // Each pass starts from the unchanged bytes, so a file breaks only one of the two
            // conditions BE_CONFIG checks, and its message must reach error.
            changed[offset] = offset == 20 ? (byte)3 : (byte)8;
            File.WriteAllBytes(path, changed);
            string error;
            Assert.False(new NorvivexMP3Converter().ConvertToMp3(path, Path.Combine(dir, "c.mp3"), out error));
            Assert.Contains("16-bit PCM", error);
        }
    }

    [Fact]
    public void SkipsOtherChunksAndReadsOnlyTheData()
    {
        string plain = Path.Combine(dir, "p.wav");
        byte[] wav = MakeWav(plain, false);
        // A LIST chunk of odd size, with its pad byte, before the data, and a chunk after it.
        byte[] list = { (byte)'L', (byte)'I', (byte)'S', (byte)'T', 5, 0, 0, 0, (byte)'I', (byte)'N', (byte)'F', (byte)'O', (byte)'x', 0 };
        // Bytes after the data chunk must not be encoded as samples.
        byte[] after = { (byte)'j', (byte)'u', (byte)'n', (byte)'k', 4, 0, 0, 0, 0x7F, 0x7F, 0x7F, 0x7F };
        // 12 RIFF bytes plus the 8-byte header and 16-byte body of "fmt " make 36, so LIST goes
        // just before "data".
        List<byte> other = new List<byte>(wav[..36]);
        other.AddRange(list);
        other.AddRange(wav[36..]);
        other.AddRange(after);
        string chunked = Path.Combine(dir, "q.wav");
        File.WriteAllBytes(chunked, other.ToArray());

        NorvivexMP3Converter converter = new NorvivexMP3Converter();
        string error;
        Assert.True(converter.ConvertToMp3(plain, Path.Combine(dir, "p.mp3"), out error), error);
        Assert.True(converter.ConvertToMp3(chunked, Path.Combine(dir, "q.mp3"), out error), error);
        // Equal MP3s show the extra chunks were skipped and only the data bytes encoded.
        Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "p.mp3")), File.ReadAllBytes(Path.Combine(dir, "q.mp3")));
    }

    [Fact]
    public void ReportsAndAdjustsTheLastConversionsSettings()
    {
        NorvivexMP3Converter converter = new NorvivexMP3Converter();
        // Before any conversion the mode is not yet known.
        Assert.Equal(AudioMode.DependOnTheInputFile, converter.WaveAudioMode);
        string error;
        converter.ConvertToMp3(Wav("d.wav", true), out error);
        // After an 8000 Hz stereo file the converter reports its rate, mode and an 8 kbit/s MP3.
        Assert.Equal(8000, converter.WaveSampleRate);
        Assert.Equal(AudioMode.Stereo, converter.WaveAudioMode);
        Assert.Equal(8, converter.MP3BitRate);
        // The VBR settings must read back as they were set.
        converter.MP3VBRMethod = VBRMethod.ABR;
        converter.MP3VBRAvgBitRate = 64;
        Assert.Equal(VBRMethod.ABR, converter.MP3VBRMethod);
        Assert.Equal(64u, converter.MP3VBRAvgBitRate);
    }

    [Fact]
    public void TellsThatAConversionStartedHowFarItIsAndHowItEnded()
    {
        NorvivexMP3Converter converter = new NorvivexMP3Converter();
        List<string> started = new List<string>();
        List<int> progress = new List<int>();
        List<MP3EndEventType> ended = new List<MP3EndEventType>();
        converter.MP3CovertionStart += (sender, e) => started.Add(((MP3StartEventType)e).outputmp3);
        converter.MP3CovertionProgress += (sender, e) => progress.Add(((MP3ProgressEventType)e).progress);
        converter.MP3ConvertionEnd += (sender, e) => ended.Add((MP3EndEventType)e);
        string error;
        string mp3 = converter.ConvertToMp3(Wav("e.wav"), out error);
        Assert.Equal(new[] { mp3 }, started);
        // Progress comes more than once, never decreases and ends at 100.
        Assert.True(progress.Count > 1);
        Assert.Equal(progress, progress.OrderBy(p => p));
        Assert.Equal(100, progress[progress.Count - 1]);
        // A missing file still raises the end event, with success false, the derived MP3 path and
        // the same error text.
        converter.ConvertToMp3(Path.Combine(dir, "missing.wav"), out error);
        Assert.Equal(new[] { true, false }, ended.Select(e => e.bsucess));
        Assert.Equal(new[] { mp3, Path.Combine(dir, "missing.mp3") }, ended.Select(e => e.outputmp3));
        Assert.Equal(error, ended[1].error);
    }

    [Fact]
    public void SitsInAContainerThatDisposesIt()
    {
        Container container = new Container();
        bool disposed = false;
        new NorvivexMP3Converter(container).Disposed += (sender, e) => disposed = true;
        // Disposing the container raises Disposed only if the converter was added to it.
        container.Dispose();
        Assert.True(disposed);
    }

    [Fact]
    public void BeConfigIsLaidOutAsTheDlls()
    {
        // 4-byte dwConfig plus the 327-byte union.
        Assert.Equal(331, System.Runtime.InteropServices.Marshal.SizeOf(typeof(BE_CONFIG)));
    }

    [Fact]
    public void Mp3WriterEncodesInChunksAndFlushesOnClose()
    {
        // 16-bit PCM, the only input BE_CONFIG accepts.
        WaveFormat format = new WaveFormat { wFormatTag = 1, nChannels = 2, nSamplesPerSec = 44100, wBitsPerSample = 16 };
        MemoryStream output = new MemoryStream();
        Mp3Writer writer = new Mp3Writer(output, format, new BE_CONFIG(format, 320));
        // Twenty chunks in one call; at 320 kbit/s their frames outgrow the encoder's buffer for one.
        byte[] pcm = new byte[20 * writer.OptimalBufferSize];
        for (int i = 0; i < pcm.Length; i += 2)
            pcm[i + 1] = (byte)(40 * Math.Sin(i / 20.0));
        writer.Write(pcm, 0, pcm.Length);
        // Taken before Close, so it counts only what beEncodeChunk produced.
        long written = output.Length;
        writer.Close();
        // At 320 kbit/s and 44100 Hz a frame is 144 × 320000 / 44100 ≈ 1044.9 bytes, so 1044 or
        // 1045; the range allows 18 to 20 frames.
        Assert.InRange(written, 18 * 1044, 20 * 1045);
        // Close must add the bytes beDeinitStream still held.
        Assert.True(output.ToArray().Length > written);
        // Close also closes the output stream, so it can no longer be written.
        Assert.False(output.CanWrite);
    }
}
