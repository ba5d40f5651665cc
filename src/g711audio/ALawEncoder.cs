/*
 * Encodes signed 16-bit PCM samples to 8-bit G.711 A-law codes. The static constructor fills a
 * 65536-entry table once by running encode on every value from -32768 to 32767, stored at the
 * value's low 16 bits. Every public overload then looks samples up in that table, taking single
 * samples, int or short arrays, or little-endian byte pairs.
 */
namespace g711audio
{
    internal class ALawEncoder
	{
		public const int MAX = 32767;

        private static byte[] pcmToALawMap ={};

        static ALawEncoder()
        {
            pcmToALawMap = new byte[65536];


            for (int i = -32768; i <= MAX; i++) pcmToALawMap[i & 0xffff] = encode(i);
        }
		
		private static byte encode(int pcm)
		{
			int mask = (pcm & 0x8000) >> 8;
			if (mask != 0) pcm = -pcm;
			if (pcm > MAX) pcm = MAX;
			
			int seg = 7;
			int aval;
			int point = 0x4000;
			
			// Finds the segment from the highest set bit among bits 14 down to 8: for 1000 it is
			// bit 9, so seg is 2, aval is (1000>>5)&0xf = 15, the code is 0x2F, and 0x2F^0xd5
			// gives 0xFA.
			while ((pcm & point) == 0 && seg > 0) 
			{
				--seg;
				point >>= 1;
			}
			
			if (seg == 0)
				aval = (pcm >> 4) & 0xf;
			else
				aval = (pcm >> (seg + 3)) & 0xf;
			
			byte code = (byte) (mask | (seg << 4) | aval);
			
			return (byte) (code ^ 0xd5);
		}
		
		public static byte ALawEncode(int pcm)
		{
			return pcmToALawMap[pcm & 0xffff];
		}
		
		public static byte ALawEncode(short pcm)
		{
			return pcmToALawMap[pcm & 0xffff];
		}
		
		public static byte[] ALawEncode(int[] data)
		{
			int length = data.Length;
			byte[] encoded = new byte[length];
			
			for (int i = 0; i < length; ++i) encoded[i] = ALawEncode(data[i]);	
			return encoded;
		}
		
		public static byte[] ALawEncode(short[] data)
		{
			int length = data.Length;
			byte[] encoded = new byte[length];
			
			for (int i = 0; i < length; ++i) encoded[i] = ALawEncode(data[i]);	
			return encoded;
		}
		
		public static byte[] ALawEncode(byte[] data) 
		{
			int length = data.Length / 2;
			byte[] encoded = new byte[length];
			
			// Builds each sample low byte first; an odd trailing byte is ignored.
			for (int i = 0; i < length; ++i) encoded[i] = ALawEncode(((data[2 * i + 1]) << 8) | data[2 * i]);
			return encoded;
		}
		
		public static void ALawEncode(byte[] data,byte[] target)
		{
			int length = data.Length / 2;

            for (int i = 0; i < length; ++i) target[i] = ALawEncode(((data[2 * i + 1]) << 8) | data[2 * i]);
		}
	}
}
