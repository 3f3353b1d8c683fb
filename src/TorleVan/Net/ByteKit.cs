/*
 * Small byte-array helpers that return new arrays and leave their inputs unchanged.
 */
using System;

namespace TorleVan.Net
{
    public class ByteKit
    {
        public static byte[] merge(byte[] a, byte[] b)
        {
            byte[] c = new byte[a.Length + b.Length];
            System.Buffer.BlockCopy(a, 0, c, 0, a.Length);
            System.Buffer.BlockCopy(b, 0, c, a.Length, b.Length);
            return c;
        }

        /// <summary>
        /// Copies src from start up to but not including end; it returns null when end exceeds
        /// src.Length, and an empty array when end equals start.
        /// </summary>
        public static byte[] spliteTo(byte[] src, int start, int end)
        {
            if (end > src.Length)
            {
                return null;
            }

            byte[] temp = new byte[end - start];
            int j = start;
            int k = 0;
            while (j < end)
            {
                temp[k] = src[j++];
                k++;
            }
            return temp;
        }
    }
}
