/*
 * Tests whether bit pos of value is set, counting from bit 0.
 */
namespace DomainArchive.Utils
{
    public static class BitwiseUtil
    {
        public static bool IsBitSet(int value, int pos)
        {
            return (value & (1 << pos)) != 0;
        }
    }
}
