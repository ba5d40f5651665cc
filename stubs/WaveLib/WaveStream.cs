// Stand-in for the WaveLib library's WaveStream, which no registry serves: reads a RIFF/WAVE
// file's "fmt " and "data" chunks, skips the others, and reads the data's bytes.
using System;
using System.IO;
using System.Text;

namespace WaveLib
{
    public class WaveStream
    {
        private Stream m_Stream;
        private WaveFormat m_Format;
        private long m_DataPos;
        private long m_Length;

        public WaveStream(string fileName)
        {
            m_Stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            try
            {
                ReadHeader(new BinaryReader(m_Stream), fileName);
            }
            catch
            {
                m_Stream.Close();
                throw;
            }
        }

        private void ReadHeader(BinaryReader br, string fileName)
        {
            try
            {
                bool riff = ReadTag(br) == "RIFF";
                br.ReadInt32(); // the RIFF size, which the chunk walk does not need
                if (riff && ReadTag(br) == "WAVE")
                {
                    while (true)
                    {
                        string tag = ReadTag(br);
                        long size = br.ReadUInt32();
                        long next = m_Stream.Position + size + (size & 1);
                        if (tag == "fmt ")
                        {
                            m_Format = new WaveFormat();
                            m_Format.wFormatTag = br.ReadInt16();
                            m_Format.nChannels = br.ReadInt16();
                            m_Format.nSamplesPerSec = br.ReadInt32();
                            br.ReadBytes(6); // average bytes a second and block align
                            m_Format.wBitsPerSample = br.ReadInt16();
                        }
                        else if (tag == "data" && m_Format != null)
                        {
                            m_DataPos = m_Stream.Position;
                            m_Length = size;
                            return;
                        }
                        m_Stream.Position = next;
                    }
                }
            }
            catch (EndOfStreamException)
            {
            }
            throw new InvalidDataException(fileName + " is not a WAV file with a format and a data chunk");
        }

        private static string ReadTag(BinaryReader br)
        {
            return Encoding.ASCII.GetString(br.ReadBytes(4));
        }

        public WaveFormat Format
        {
            get { return m_Format; }
        }

        /// <summary>
        /// The bytes of the data chunk.
        /// </summary>
        public long Length
        {
            get { return m_Length; }
        }

        /// <summary>
        /// Reads only the data chunk's bytes, and returns 0 at its end.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            long left = m_DataPos + m_Length - m_Stream.Position;
            return m_Stream.Read(buffer, offset, (int)Math.Min(count, left));
        }

        public void Close()
        {
            m_Stream.Close();
        }
    }
}
