/*
 * Holds a RIFF/WAVE header, nesting a default format chunk and a data chunk; chunkSize is not set
 * here.
 */
using System;

namespace DorvoRix
{
    internal class WaveHeader
    {

        //RIFF header
        public string chunkID;
        public Int32 chunkSize;
        public string formatTag;
        public FormatChunk fmt;
        public DataChunk sound;
        public WaveHeader()
        {
            chunkID = "RIFF";
            formatTag = "WAVE";
            fmt = new FormatChunk();
            sound = new DataChunk();
        }
    };
}
