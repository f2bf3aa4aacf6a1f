/*
 * Reads fixed-width string fields from a stream: ASCII fields with trailing NUL bytes removed, and
 * UTF-16 fields of count units with or without a 16-bit length prefix. The UTF-16 readers log any
 * exception through Trace and return an empty string.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace VelveNix.BusinessLogic
{
    public class BlobReader : BinaryReader
    {
        public BlobReader(Stream s)
            : base(s)
        {

        }

        public string ReadStringBytes(int count)
        {
            byte[] bs = ReadBytes(count);
            // The bytes 'H', 'i', 0, 0, 0 read with count 5 give "Hi".
            return (new System.Text.ASCIIEncoding()).GetString(bs).TrimEnd("\0".ToCharArray());
        }

        public string ReadStringWChars(int count)
        {
            try
            {
                byte[] bs = ReadBytes(count * 2);
                return (new System.Text.UnicodeEncoding()).GetString(bs);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
            return "";
        }

        /// <summary>
        /// Reads the layout written by WriteStringWCharsWithLen: a 16-bit length, then a field of
        /// count UTF-16 units, of which the first length units are returned.
        /// </summary>
        public string ReadStringWCharsWithLen(int count)
        {
            try
            {
                UInt16 strLen = ReadUInt16();
                byte[] bs = ReadBytes(count * 2);
                // Min keeps the decode within the bytes actually read when the prefix exceeds
                // them.
                return (new System.Text.UnicodeEncoding()).GetString(bs, 0, Math.Min(strLen * 2, bs.Length));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
            return "";
        }

    }
}
