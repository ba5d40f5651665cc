/*
 * Plain field holders named after the chunks of a RIFF WAVE file: the RIFF header and the fmt,
 * fact and data chunks, with WaveFile grouping one of each. None has behaviour, and fields stay
 * null or zero until assigned.
 */
namespace ZaldaRel
{
    public class riffChunk
    {
        public string FileName;
        public string sGroupID;
        public uint dwFileLength ;
        public string sRiffType;
    }
    public class fmtChunk
    {
        public string sChunkID ;
        public uint dwChunkSize ;
        public uint wFormatTag ;
        public uint wChannels;
        public uint dwSamplesPerSec;
        public uint dwAvgBytesPerSec;
        public uint wBlockAlign;
        public uint wBitsPerSample;
    }
    public class factChunk
    {
        public string sChunkID ;
        public uint dwChunkSize ;
        public uint dwNumSamples ;
    }
    public class dataChunk
    {
        public string sChunkID ;
        public uint dwChunkSize ;
        public long lFilePosition ;
        public uint dwMinLength ;
        public double dSecLength ;
        public uint dwNumSamples ;
    }
    /// <summary>
    /// Each of the four chunk references is null until assigned.
    /// </summary>
    public class WaveFile
    {
        public riffChunk maindata;
        public fmtChunk format;
        public factChunk fact;
        public dataChunk data;

    }
}
