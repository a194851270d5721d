/*
 * Wraps a string and an encoding (UTF-8 by default) and converts it to and from a length-prefixed
 * byte form. The prefix is the encoded byte count written as a 7-bit variable-length integer,
 * followed by the encoded bytes. This is the same prefix scheme BinaryWriter uses for strings. The
 * explicit byte[] conversion produces the form that the reader constructor parses.
 */
using System.Collections.Generic;
using System.Text;

namespace Dravevio.LogicController.Download
{
    using System;

    public class ImageString
    {
        private readonly string _content;
        private readonly Encoding _encoding;

        public ImageString(string content, Encoding encoding = null)
        {
            _content = content;
            _encoding = encoding ?? Encoding.UTF8;
        }

        public ImageString(IBinaryReader reader, Encoding encoding = null)
        {
            _encoding = encoding ?? Encoding.UTF8;
            // The prefix counts bytes, not characters, so multi-byte UTF-8 characters are covered.
            _content = _encoding.GetString(reader.ReadBytes(Read7BitEncodedInt(reader)));
        }

        public static explicit operator byte[](ImageString @this)
        {
            var content = @this._encoding.GetBytes(@this._content);
            var length = Get7BitEncodedLength(content.Length);
            length.AddRange(content);
            return length.ToArray();
        }

        public static explicit operator string(ImageString @this)
        {
            return @this._content;
        }

        private static int Read7BitEncodedInt(IBinaryReader reader)
        {
            var count = 0;
            var shift = 0;
            byte b;
            do
            {
                // After five groups (35 bits) a further continuation bit is rejected, so a prefix
                // of six or more bytes throws.
                if (shift == 5 * 7)
                    throw new FormatException("Bad 7bit encoded length");

                b = reader.Read<byte>();
                count |= (b & 0x7F) << shift;
                shift += 7;
            } while ((b & 0x80) != 0);
            return count;
        }

        private static List<byte> Get7BitEncodedLength(int length)
        {
            var encodedLength = new List<byte>();
            var num = (uint)length;
            // Low seven bits first, with 0x80 marking that more bytes follow. Tracing 300: 0x2C |
            // 0x80 gives 0xAC, then 300 >> 7 = 2, so the output is 0xAC, 0x02.
            while (num >= 0x80)
            {
                encodedLength.Add((byte) (num | 0x80));
                num = num >> 7;
            }
            encodedLength.Add((byte) num);
            return encodedLength;
        }
    }
}
