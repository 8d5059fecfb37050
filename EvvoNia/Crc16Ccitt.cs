/*
 * Computes a 16-bit CRC, most significant bit first, with the CCITT polynomial 0x1021 (4129),
 * using a 256-entry table so each input byte costs one lookup. The constructor fills the table and
 * sets the starting value, and each ComputeChecksum call starts again from that value.
 */
namespace EvvoNia
{
    public class Crc16Ccitt
    {
        const ushort poly = 4129;
        private ushort initialValue = 0;

        public ushort ComputeChecksum(byte[] bytes)
        {
            ushort crc = initialValue;
            for (int i = 0; i < bytes.Length; ++i)
            {
                // The top byte of the running CRC, XORed with the next input byte, selects the
                // table entry that is XORed into the CRC shifted left by eight.
                crc = (ushort)((crc << 8) ^ table[(crc >> 8) ^ (0xff & bytes[i])]);
            }
            return crc;
        }

        public byte[] ComputeChecksumBytes(byte[] bytes)
        {
            ushort crc = ComputeChecksum(bytes);
            return new byte[] { (byte)(crc >> 8), (byte)(crc & 0xFF) };
        }

        private ushort[] table = new ushort[256];

        public Crc16Ccitt(InitialCrcValue initialValue)
        {
            this.initialValue = (ushort)initialValue;
            ushort temp, a;
            for (int i = 0; i < table.Length; ++i)
            {
                temp = 0;
                a = (ushort)(i << 8);
                for (int j = 0; j < 8; ++j)
                {
                    if (((temp ^ a) & 0x8000) != 0)
                    {
                        temp = (ushort)((temp << 1) ^ poly);
                    }
                    else
                    {
                        temp <<= 1;
                    }
                    a <<= 1;
                }
                table[i] = temp;
            }
        }
    }
}
