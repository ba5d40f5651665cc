using System;
using System.IO;
using PeltaRel.Lame;
using WaveLib;

namespace PeltaRel.MMedia.Mp3
{
    /// <summary>
    /// Encodes the 16-bit PCM written to it through lame_enc.dll and writes the MP3 to output.
    /// </summary>
    public class Mp3Writer
    {
        private Stream m_Output;
        private uint m_hLameStream = 0;
        private short[] m_InBuffer;
        private byte[] m_OutBuffer;

        public Mp3Writer(Stream output, WaveFormat format, BE_CONFIG config)
        {
            m_Output = output;
            uint samples = 0, bufferSize = 0;
            Check(Lame_encDll.beInitStream(config, ref samples, ref bufferSize, ref m_hLameStream), "beInitStream");
            m_InBuffer = new short[samples];
            m_OutBuffer = new byte[bufferSize];
        }

        private static void Check(uint err, string call)
        {
            if (err != Lame_encDll.BE_ERR_SUCCESSFUL)
                throw new ApplicationException(string.Format("lame_enc.dll {0} failed with error {1}", call, err));
        }

        /// <summary>
        /// The bytes of the samples that the encoder takes in one chunk.
        /// </summary>
        public int OptimalBufferSize
        {
            get { return m_InBuffer.Length * 2; }
        }

        public void Write(byte[] buffer, int index, int count)
        {
            while (count > 0)
            {
                int n = Math.Min(count, OptimalBufferSize);
                uint outSize = 0;
                Buffer.BlockCopy(buffer, index, m_InBuffer, 0, n);
                Check(Lame_encDll.beEncodeChunk(m_hLameStream, (uint)(n / 2), m_InBuffer, m_OutBuffer, ref outSize), "beEncodeChunk");
                m_Output.Write(m_OutBuffer, 0, (int)outSize);
                index += n;
                count -= n;
            }
        }

        /// <summary>
        /// Writes what the encoder still holds, then closes the encoder stream and output.
        /// </summary>
        public void Close()
        {
            try
            {
                uint outSize = 0;
                Check(Lame_encDll.beDeinitStream(m_hLameStream, m_OutBuffer, ref outSize), "beDeinitStream");
                m_Output.Write(m_OutBuffer, 0, (int)outSize);
            }
            finally
            {
                Lame_encDll.beCloseStream(m_hLameStream);
                m_Output.Close();
            }
        }
    }
}
