/*
 * Holds the fields of a WAV "fmt " chunk, set by default to 8-bit A-law mono at 8000 Hz.
 */
using System;

namespace DorvoRix
{
    internal class FormatChunk
    {

        //format chunk
        public string formatTag;
        public Int32 formatSize;
        public Int16 audioFormat;
        public Int16 nChannels;
        public Int32 sampleRate;
        public Int32 byteRate;
        public Int16 bytesPerSample;
        public Int16 bitsPerSample;
        public FormatChunk()
        {
            // The defaults are the A-law mono 64 kbit/s format that SetFormatToAlowMono64 keeps.
            formatTag = "fmt ";
            // 16 is the byte count of the six fields that follow the size: 2 + 2 + 4 + 4 + 2 + 2.
            formatSize = 16;
            audioFormat = 6;
            nChannels = 1;
            sampleRate = 8000;
            bitsPerSample = 8;
            bytesPerSample = 1;
            // sampleRate × nChannels × bytesPerSample: 8000 × 1 × 1 = 8000 bytes a second.
            byteRate = 8000;
        }
    };
}
