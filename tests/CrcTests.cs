/*
 * Checks Crc16Ccitt against the standard check string "123456789" for each InitialCrcValue. The
 * expected values are the integer checksum and the same value as two bytes.
 */
using System.Text;
using EvvoNia;
using Xunit;

namespace ACE.Tests
{
    public class CrcTests
    {
        [Theory]
        [InlineData(InitialCrcValue.Zeros, 0x31C3)]
        [InlineData(InitialCrcValue.NonZero1, 0x29B1)]
        [InlineData(InitialCrcValue.NonZero2, 0xE5CC)]
        public void Crc16CcittOfTheCheckString(InitialCrcValue initialValue, int expected)
        {
            Crc16Ccitt crc16 = new Crc16Ccitt(initialValue);
            byte[] check = Encoding.ASCII.GetBytes("123456789");

            Assert.Equal(expected, crc16.ComputeChecksum(check));
            // ComputeChecksumBytes puts the high byte first: 0x31C3 gives { 0x31, 0xC3 }.
            Assert.Equal(new[] { (byte)(expected >> 8), (byte)expected }, crc16.ComputeChecksumBytes(check));
        }
    }
}
