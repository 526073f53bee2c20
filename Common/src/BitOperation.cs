/*
 * Counts bits of a 32-bit int: GetSetBits adds bit fields in parallel, GetNtz turns the trailing
 * zeros into a mask for GetSetBits, and GetNlz halves the search range step by step.
 */
namespace Common
{
    /// <summary>
    /// ビット操作
    /// </summary>
    public static class BitOperation
    {
        /// <summary>
        /// セットビットの数を調べる
        /// </summary>
        /// <param name="x">ワード</param>
        /// <returns>セットビットの数</returns>
        public static int GetSetBits(int x)
        {
            // Each line adds neighbouring fields into fields twice as wide (1, 2, 4, 8, then 16
            // bits), so 0xFF ends as 8. The masks clear the sign bits that an arithmetic shift
            // brings in for negative x.
            x = (x & 0x55555555) + ((x >> 1) & 0x55555555);
            x = (x & 0x33333333) + ((x >> 2) & 0x33333333);
            x = (x & 0x0F0F0F0F) + ((x >> 4) & 0x0F0F0F0F);
            x = (x & 0x00FF00FF) + ((x >> 8) & 0x00FF00FF);
            return (x & 0x0000FFFF) + ((x >> 16) & 0x0000FFFF);
        }

        /// <summary>
        /// 下位から連続する0のビット数を求める
        /// </summary>
        /// <param name="x">ワード</param>
        /// <returns>下位から連続する0のビット数</returns>
        public static int GetNtz(int x)
        {
            // x & -x keeps only the lowest set bit, and minus one turns the zeros below it into
            // ones: 12 gives 4, then 3, which has 2 set bits. For 0 the mask is -1, so the result
            // is 32.
            return GetSetBits((x & -x) - 1);
        }

        /// <summary>
        /// 上位から連続する0のビット数を求める
        /// </summary>
        /// <param name="x">ワード</param>
        /// <returns>上位から連続する0のビット数</returns>
        public static int GetNlz(int x)
        {
            int tmp;
            int ret = 32;
            tmp = (int)((uint)x >> 16);
            if (tmp != 0)
            {
                ret -= 16;
                x = tmp;
            }
            tmp = (x >> 8);
            if (tmp != 0)
            {
                ret -= 8;
                x = tmp;
            }
            tmp = (x >> 4);
            if (tmp != 0)
            {
                ret -= 4;
                x = tmp;
            }
            tmp = (x >> 2);
            if (tmp != 0)
            {
                ret -= 2;
                x = tmp;
            }
            tmp = (x >> 1);
            if (tmp != 0)
            {
                return (ret - 2);
            }
            return (ret - x);
        }
    }
}
