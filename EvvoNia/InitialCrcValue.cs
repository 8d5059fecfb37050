/*
 * Names the starting register values a CRC computation can be seeded with.
 */
namespace EvvoNia
{
  public enum InitialCrcValue
  {
    Zeros = 0,
    NonZero1 = 0xffff,
    NonZero2 = 0x1d0f
  }
}
