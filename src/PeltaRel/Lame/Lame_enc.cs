/*
 * Declares the P/Invoke bindings of lame_enc.dll and the packed config it reads. BE_CONFIG is
 * built from a 16-bit PCM WaveFormat through the MP3 view of the Format union and passed to
 * beInitStream, which returns a stream handle, the samples per chunk and the output buffer size.
 * beEncodeChunk, beDeinitStream and beCloseStream then take that handle, in that order as
 * Mp3Writer uses them. The calls return 0 for success and another BE_ERR value otherwise.
 */
using System;
using System.Runtime.InteropServices;
using WaveLib;

namespace PeltaRel.Lame
{
    public enum VBRMETHOD : int
    {
        /// <summary>
        /// Unlike VBRMethod, whose NONE is 0, the DLL's value for no VBR is -1.
        /// </summary>
        VBR_METHOD_NONE = -1,
        VBR_METHOD_DEFAULT = 0,
        VBR_METHOD_OLD = 1,
        VBR_METHOD_NEW = 2,
        VBR_METHOD_MTRH = 3,
        VBR_METHOD_ABR = 4
    }

    /// <summary>
    /// The classic MP3 view of the config's format union.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MP3
    {
        /// <summary>
        /// Packed to 1 byte, this view takes 4 + 1 + 2 = 7 bytes of the union.
        /// </summary>
        public uint dwSampleRate;
        public byte byMode;
        public ushort wBitrate;
    }

    /// <summary>
    /// The LAME view of the config's format union, at the DLL's offsets.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 327)]
    public struct LHV1
    {
        /// <summary>
        /// Offsets count from the start of the union, the same bytes the MP3 view fills.
        /// </summary>
        [FieldOffset(24)] public uint dwMaxBitrate;
        [FieldOffset(68)] public int nVBRQuality;
        [FieldOffset(72)] public uint dwVbrAbr_bps;
        [FieldOffset(76)] public VBRMETHOD nVbrMethod;
    }

    /// <summary>
    /// The union's size is that of its larger view, LHV1's 327 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct Format
    {
        /// <summary>
        /// Both views start at 0, so writing one changes the other's bytes.
        /// </summary>
        [FieldOffset(0)] public MP3 mp3;
        [FieldOffset(0)] public LHV1 lhv1;
    }

    /// <summary>
    /// lame_enc.dll's BE_CONFIG (331 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class BE_CONFIG
    {
        public const uint BE_CONFIG_MP3 = 0;
        public const byte BE_MP3_MODE_STEREO = 0;
        public const byte BE_MP3_MODE_MONO = 3;

        /// <summary>
        /// 4 bytes here plus the 327-byte union give the 331 bytes the DLL expects.
        /// </summary>
        public uint dwConfig;
        public Format format;

        /// <summary>
        /// The classic MP3 config for 16-bit PCM input at MpeBitRate kbit/s.
        /// </summary>
        public BE_CONFIG(WaveFormat format, uint MpeBitRate)
        {
            // Tag 1 is PCM; any other tag or bit depth throws before a field is set.
            if (format.wFormatTag != 1 || format.wBitsPerSample != 16)
                throw new NotSupportedException("Only 16-bit PCM wave input is supported");
            dwConfig = BE_CONFIG_MP3;
            this.format.mp3.dwSampleRate = (uint)format.nSamplesPerSec;
            // Any channel count other than 1, such as 2, selects stereo.
            this.format.mp3.byMode = format.nChannels == 1 ? BE_MP3_MODE_MONO : BE_MP3_MODE_STEREO;
            this.format.mp3.wBitrate = (ushort)MpeBitRate;
        }
    }

    /// <summary>
    /// The calls of lame_enc.dll. Each returns BE_ERR, 0 when successful.
    /// </summary>
    public class Lame_encDll
    {
        public const uint BE_ERR_SUCCESSFUL = 0;

        [DllImport("lame_enc.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint beInitStream(BE_CONFIG pbeConfig, ref uint dwSamples, ref uint dwBufferSize, ref uint phbeStream);

        /// <summary>
        /// nSamples counts shorts, and pdwOutput receives the number of MP3 bytes put in pOutput.
        /// </summary>
        [DllImport("lame_enc.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint beEncodeChunk(uint hbeStream, uint nSamples, short[] pSamples, [Out] byte[] pOutput, ref uint pdwOutput);

        [DllImport("lame_enc.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint beDeinitStream(uint hbeStream, [Out] byte[] pOutput, ref uint pdwOutput);

        [DllImport("lame_enc.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint beCloseStream(uint hbeStream);
    }
}
