/*
 * Byte-array helpers for binary data: reading through a little-endian reader, byte-order reversal,
 * decimal decoding, joining and copying, and hex formatting for logs and dumps.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Dravevio.LogicController.Extensions
{
    public static class ByteArrayExtensions
    {
        public static Download.IBinaryReader AsReader(this byte[] @this)
        {
            return new Download.LittleEndianBinaryReader(new MemoryStream(@this), true);
        }

        public static byte[] ToBigEndian(this byte[] @this)
        {
            // Reverses the whole array on little-endian hosts, e.g. {01, 02, 03, 04} becomes {04,
            // 03, 02, 01}; on big-endian hosts the same array is returned.
            return BitConverter.IsLittleEndian
                ? Swap(@this)
                : @this;
        }

        public static decimal ToDecimal(this byte[] @this)
        {
            // Convert read bytes to decimal: https://msdn.microsoft.com/en-us/library/system.decimal.getbits(v=vs.110).aspx
            int[] ints = new int[4];
            // Needs at least 16 bytes, read as four host-order Int32 values in the lo, mid, hi,
            // flags order the decimal constructor expects; bytes after the sixteenth are ignored.
            for (int i = 0; i < 4; ++i)
            {
                ints[i] = BitConverter.ToInt32(@this, i * 4);
            }
            return new decimal(ints);
        }

        public static byte[] FromBigEndian(this byte[] @this)
        {
            // Same reversal as ToBigEndian, since swapping byte order works in either direction.
            return BitConverter.IsLittleEndian
                ? Swap(@this)
                : @this;
        }
        
        public static byte[] Concat(this byte[] @this, byte[] data)
        {
            // Returns a new array with this array's bytes followed by the data bytes; both inputs
            // stay unchanged.
            var result = new byte[@this.Length + data.Length];
            Array.Copy(@this, result, @this.Length);
            Array.Copy(data, 0, result, @this.Length, data.Length);
            return result;
        }

        public static byte[] Swap(this byte[] @this)
        {
            var result = new byte[@this.Length];
            for (int i = 0; i < @this.Length; i++)
            {
                // Writes into a new array, so the input keeps its order.
                result[result.Length - 1 - i] = @this[i];
            }
            return result;
        }

        public static string AsString(this byte[] @this)
        {
            // Two lowercase hex digits per byte, separated by spaces, e.g. {0x0A, 0xFF} gives "0a
            // ff"; null gives "<n/a>".
            return @this == null ? "<n/a>" : string.Join(" ", @this.Select(b => b.ToString("x2")));
        }

        public static void LogInfo(this byte[] @this, ILogger logger)
        {
            if (@this == null)
            {
                logger.Info("<n/a>");
                return;
            }
            // Logs 32 bytes per line, e.g. 70 bytes give lines of 32, 32 and 6.
            for (int i = 0; i < @this.Length; i += 32)
            {
                var line = new byte[Math.Min(32, @this.Length - i)];
                Array.Copy(@this, i, line, 0, line.Length);
                logger.Info(line.AsString());
            }
        }
        
        public static string Dump(this byte[] @this)
        {
            if (@this == null)
                return "<n/a>";
            var sb = new StringBuilder();
            // Same 32-byte lines as LogInfo, each ending with a line break.
            for (int i = 0; i < @this.Length; i += 32)
            {
                var line = new byte[Math.Min(32, @this.Length - i)];
                Array.Copy(@this, i, line, 0, line.Length);
                sb.AppendLine(line.AsString());
            }
            return sb.ToString();
        }

        public static byte[] GetBytes(this byte[] @this, int count)
        {
            var result = new byte[count];
            // Copies the first count bytes; a count larger than the array makes Array.Copy throw.
            Array.Copy(@this, result, count);
            return result;
        }
    }
}
