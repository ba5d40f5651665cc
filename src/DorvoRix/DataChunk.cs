/*
 * Holds the WAVE data chunk header: its four-character tag and byte size.
 */
using System;

namespace DorvoRix
{
    internal class DataChunk
    {

        //data chunk
        public string 	dataTag;		
        public Int32 dataSize;
        public DataChunk()
        {
            dataTag = "data";
        }
    };
}
