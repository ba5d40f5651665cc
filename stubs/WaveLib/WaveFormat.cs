// Stand-in for the WaveLib library's WaveFormat, which no registry serves: the fields of a WAV
// file's "fmt " chunk that the project reads.
namespace WaveLib
{
    public class WaveFormat
    {
        public short wFormatTag;
        public short nChannels;
        public int nSamplesPerSec;
        public short wBitsPerSample;
    }
}
