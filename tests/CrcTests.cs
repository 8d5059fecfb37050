using System.Text;
using EvvoNia;
using Xunit;

namespace ACE.Tests
{
    public class CrcTests
    {
        [Fact]
        public void Crc16CcittOfTheCheckString()
        {
            ushort crc = new Crc16Ccitt(InitialCrcValue.Zeros).ComputeChecksum(Encoding.ASCII.GetBytes("123456789"));
            Assert.Equal(0x31C3, crc);
        }
    }
}
