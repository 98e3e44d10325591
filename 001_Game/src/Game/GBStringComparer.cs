/*
 * Orders strings character by character: when two differing characters both pass IsInGBK, each is
 * encoded alone to GB18030 and the bytes are compared; otherwise their UTF-16 code units decide.
 * Equal prefixes put the shorter string first, Equals is defined through Compare, and GetHashCode
 * hashes the GB18030 bytes of the whole string.
 */
using System;
using System.Linq;
using System.Text;

namespace Game
{
    /// <summary>
    /// GB18030 编码排序比较器
    /// 规则：两个字符都在GBK范围内时按GB18030编码排序，否则按Unicode码点排序
    /// </summary>
    public class GBStringComparer : StringComparer
    {
        /// <summary>
        /// GB18030 comes from the code-pages encoding provider, which .NET does not build in.
        /// </summary>
        private readonly Encoding gbEncoding = CodePagesEncodingProvider.Instance.GetEncoding("GB18030");

        // 单例实例（推荐使用）
        public static readonly GBStringComparer Default = new GBStringComparer();

        public override int Compare(string x, string y)
        {
            // String == compares contents, so equal strings and two nulls return 0 at once; a
            // single null sorts before any string.
            if (x == y)
                return 0;
            if (x == null)
                return -1;
            if (y == null) 
                return 1;

            int minLength = Math.Min(x.Length, y.Length);

            // 逐字符比较
            for (int i = 0; i < minLength; i++)
            {
                char cX = x[i];
                char cY = y[i];
                if (cX != cY)
                {
                    // 关键：如果两个字符都在GBK中，使用GBK编码排序
                    if (IsInGBK(cX) && IsInGBK(cY))
                    {
                        // Encoding one character at a time keeps each comparison to that pair; in
                        // GB18030 ASCII is one byte below 0x80 while multi-byte characters start
                        // with a byte of 0x81 or higher, so 'a' sorts before any Chinese
                        // character.
                        char[] charArray = new char[1];
                        charArray[0] = cX;
                        byte[] bytesX = gbEncoding.GetBytes(charArray);
                        charArray[0] = cY;
                        byte[] bytesY = gbEncoding.GetBytes(charArray);
                        int result = CompareBytes(bytesX, bytesY);
                        // If both characters encode to the same bytes the loop moves on to the
                        // next position.
                        if (result != 0)
                            return result;
                    }
                    // 否则按Unicode码点排序
                    else
                    {
                        // Reached when at least one of the pair is outside the IsInGBK ranges, for
                        // example é, which falls in none of them and so compares by its code unit.
                        int result = cX.CompareTo(cY);
                        if (result != 0)
                            return result;
                    }
                }
            }

            // 前缀相同时按长度排序
            return x.Length.CompareTo(y.Length);
        }

        public override bool Equals(string x, string y)
        {
            return Compare(x, y) == 0;
        }

        /// <summary>
        /// Hashes GB18030 bytes with multiplier 31, wrapping on overflow in the default unchecked
        /// context; for "A" the hash is 17 * 31 + 65 = 592. Strings that Compare treats as equal
        /// encode to the same bytes, so they hash alike.
        /// </summary>
        public override int GetHashCode(string obj)
        {
            if (obj == null)
                return 0;

            // 使用GBK编码计算哈希（可选）
            byte[] bytes = gbEncoding.GetBytes(obj);
            int hash = 17;
            foreach (byte b in bytes)
            {
                hash = hash * 31 + b;
            }
            return hash;
        }

        /// <summary>
        /// 判断字符是否在GBK范围内
        /// </summary>
        public static bool IsInGBK(char c)
        {
            // ASCII字符（视为GBK兼容）
            if (c <= 0x7F)
                return true;
            // 汉字（CJK统一汉字及扩展A）
            if (c >= 0x4E00 && c <= 0x9FA5) 
                return true;       // 常用汉字
            if (c >= 0x3400 && c <= 0x4DB5) 
                return true;       // 扩展A

            // Each range is inclusive on both ends; a range with equal bounds tests a single code
            // point.
            if (c >= 0x2010 && c <= 0x2027)
                return true;

            if (c >= 0x3000 && c <= 0x303F)
                return true;

            if (c >= 0xFF01 && c <= 0xFF5E)
                return true;

            if (c >= 0x0391 && c <= 0x0451)
                return true;

            if (c >= 0x0100 && c <= 0x017F)
                return true;

            if (c >= 0x02C7 && c <= 0x02C7)
                return true;

            if (c >= 0x02D8 && c <= 0x02D9)
                return true;

            if (c >= 0x2014 && c <= 0x2014)
                return true;

            if (c >= 0x2018 && c <= 0x2019)
                return true;

            if (c >= 0x201C && c <= 0x201D)
                return true;

            if (c >= 0x2026 && c <= 0x2026)
                return true;
            if (c >= 0x2215 && c <= 0x2215)
                return true;
            if (c >= 0x2225 && c <= 0x2225)
                return true;

            return false;
        }

        /// <summary>
        /// 逐字节比较
        /// </summary>
        private static int CompareBytes(byte[] a, byte[] b)
        {
            // Unsigned lexicographic byte order; when one array is a prefix of the other the
            // shorter sorts first.
            int minLength = Math.Min(a.Length, b.Length);
            for (int i = 0; i < minLength; i++)
            {
                int result = a[i].CompareTo(b[i]);
                if (result != 0)
                    return result;
            }
            return a.Length.CompareTo(b.Length);
        }
    }
}
