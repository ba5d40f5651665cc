using System;
using System.IO;

namespace DorvoRix
{
    internal class WaveWriter
    {
        #region private

        //Formats
        private void FormatChunkOutput(BinaryWriter bw, FormatChunk chunk)
        {

            // BinaryWriter writes these ASCII chars as one byte each and the numbers
            // little-endian, with short as 2 bytes and int as 4. The order and widths must match
            // the WAV fmt layout.
            bw.Write(chunk.formatTag.ToCharArray());            //char formatTag[4];
            bw.Write(chunk.formatSize);							//int formatSize;
            bw.Write(chunk.audioFormat);						//short audioFormat;
            bw.Write(chunk.nChannels);							//short nChannels;
            bw.Write(chunk.sampleRate);						//int   sampleRate;
            bw.Write(chunk.byteRate);							//int   byteRate;
            bw.Write(chunk.bytesPerSample);					//short bytesPerSample;
            bw.Write(chunk.bitsPerSample);						//short bitsPerSample;
        }

        /**
         * Outputs the DataChunk as raw bytes to a binary writer with the expected
         * field order
         */
        private void DataChunkOutput(BinaryWriter bw, DataChunk chunk)
        {

            bw.Write(chunk.dataTag.ToCharArray());				//char dataTag[4];
            bw.Write(chunk.dataSize);							//int dataSize;
        }
        private void WaveHeaderOutput(BinaryWriter bw, WaveHeader header)
        {

            bw.Write(header.chunkID.ToCharArray());			//char chunkID[4];
            bw.Write(header.chunkSize);						//int chunkSize;
            bw.Write(header.formatTag.ToCharArray());		//char formatTag[4];

            // The fmt chunk must follow the RIFF header and come before the data chunk.
            FormatChunkOutput(bw, header.fmt);
            DataChunkOutput(bw, header.sound);
        }
        WaveHeader wDesc = null;
        #endregion
        /// <summary>
        /// 设定音频文件优先编码格式为Alow 音频压缩格式，单声道编码格式，采样位数为16位,文件后缀ac1
        /// 
        /// </summary>
        public void SetFormatToAlowMono64()
        {
            wDesc = new WaveHeader();
             
        }

        /// <summary>
        /// 设定音频文件优先编码格式为pcm 音频压缩格式，双声道编码格式，采样位数为16位这个是最高音质,文件后缀ac2
        /// </summary>
        public void SetFormatToPCMStereo256()
        {
            wDesc = new WaveHeader();
            wDesc.fmt.formatTag="fmt ";
            wDesc.fmt.formatSize = 16;
            wDesc.fmt.audioFormat = 1;
            wDesc.fmt.nChannels = 2;
            wDesc.fmt.bitsPerSample = 16;
            // For example, 2 channels × 16 bits / 8 gives 4 bytes per frame. byteRate uses
            // whatever sampleRate the new WaveHeader carries, so 8000 Hz gives 32000.
            wDesc.fmt.bytesPerSample = (short)(wDesc.fmt.nChannels * wDesc.fmt.bitsPerSample / 8);
            wDesc.fmt.byteRate = wDesc.fmt.bytesPerSample * wDesc.fmt.sampleRate;
        }
        /// <summary>
        /// 设定音频文件优先编码格式为pcm 音频压缩格式，单声道编码格式，采样位数为16位这个是中音质,文件后缀ac1
        /// </summary>
        public void SetFormatToPCMMono128()
        {
            wDesc = new WaveHeader();
            wDesc.fmt.formatTag = "fmt ";
            wDesc.fmt.formatSize = 16;
            wDesc.fmt.audioFormat = 1;
            wDesc.fmt.nChannels = 1;
            wDesc.fmt.bitsPerSample = 16;
            wDesc.fmt.bytesPerSample = (short)(wDesc.fmt.nChannels * wDesc.fmt.bitsPerSample / 8);
            wDesc.fmt.byteRate = wDesc.fmt.bytesPerSample * wDesc.fmt.sampleRate;
        }

        /// <summary>
        /// /写入WAV编码文件
        /// </summary>
        /// <param name="bt">编码数组</param>
        /// <param name="destFile">目标文件</param>
        /// <param name="Totallength">大概总长</param>
        /// <param name="ntemplength">已经编码长度</param>
        /// <param name="bwr">返回二进制写句柄</param>
        public void Write(byte[] bt, string destFile, int Totallength, int ntemplength, out BinaryWriter bwr)
        {
            int rest;

            // dataSize pads Totallength up to a multiple of bytesPerSample. For example, 10 and 4
            // give 12.
            rest = (wDesc.fmt.bytesPerSample - Totallength % wDesc.fmt.bytesPerSample) % wDesc.fmt.bytesPerSample;
            wDesc.sound.dataSize = Totallength+rest;
            // With four-character tags and formatSize 16 this is 36 + dataSize, the file length
            // minus the 8-byte RIFF id and size.
            wDesc.chunkSize = wDesc.formatTag.Length + wDesc.fmt.formatTag.Length + wDesc.fmt.formatSize + 4 + wDesc.sound.dataTag.Length + wDesc.sound.dataSize + 4;
            //write
            bwr = null;
            BinaryWriter bw;
            try
            {
                // The writer is returned through bwr and left open for WriteData, and the caller
                // must close it.
                bw = new BinaryWriter(File.Open(destFile,FileMode.Create,FileAccess.Write));
                bwr = bw;

            }
            catch
            {
                Console.WriteLine("Ouch!");
                throw;
            }

            //header
            WaveHeaderOutput(bw, wDesc);
            // Only the first ntemplength bytes go out here. The header sizes already count
            // Totallength, so the rest must follow through WriteData.
            bw.Write(bt, 0, ntemplength);

        }
        public void WriteData(byte[] bt, ref BinaryWriter outFile, int length)
        {
            outFile.Write(bt, 0, length);
        }
    }//end of class WaveWriter
}
