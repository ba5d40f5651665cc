/*
 * Decodes 8-bit G.711 mu-law codes to signed 16-bit PCM. The static constructor fills a 256-entry
 * table with decode, and the public overloads look codes up in it. They return shorts, or
 * little-endian byte pairs with the low byte first, making the byte output twice the input length.
 */
namespace g711audio
{
    internal static class MuLawDecoder
    {
        private static short[] muLawToPcmMap ={};

        static MuLawDecoder()
        {
            muLawToPcmMap = new short[256];
            for (byte i = 0; i < 255; i++) muLawToPcmMap[i] = decode(i);
        }

        private static short decode(byte mulaw)
        {
            // The code is inverted before its sign, three exponent bits and four mantissa bits are
            // read. For 0x80 the inverted 0x7F gives exp 7 and mantissa 15, so ((0x1F<<1)+1)<<9 =
            // 32256, and subtracting the bias 132 gives 32124.
            mulaw = (byte)~mulaw;

            int sign = (mulaw & 0x80);
            int exp = ((mulaw & 0x70) >> 4);
            int mantissa = (mulaw & 0x0f);

            mantissa |= 0x10;
            mantissa <<= 1;
            mantissa += 1;
            mantissa <<= (exp + 2);
            mantissa -= 132;

            return ((short)((sign == 0) ? mantissa : -mantissa));
        }

        public static short MuLawDecode(byte mulaw)
        {
            return muLawToPcmMap[mulaw];
        }

        public static short[] MuLawDecode(byte[] data)
        {
            int length = data.Length;
            short[] decoded = new short[length];

            for (int i = 0; i < length; ++i) decoded[i] = muLawToPcmMap[data[i]];
            return decoded;
        }

        public static void MuLawDecode(byte[] data, out short[] decoded)
        {
            int length = data.Length;
            decoded = new short[length];

            for (int i = 0; i < length; ++i) decoded[i] = muLawToPcmMap[data[i]];
        }

        public static void MuLawDecode(byte[] data, out byte[] decoded)
        {
            int length = data.Length;
            decoded = new byte[length * 2];

            for (int i = 0; i < length; ++i)
            {
                decoded[2 * i] = (byte)(muLawToPcmMap[data[i]] & 0xff);
                decoded[2 * i + 1] = (byte)(muLawToPcmMap[data[i]] >> 8);
            }
        }
    }
}
