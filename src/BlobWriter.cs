using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace VelveNix.BusinessLogic
{
    public class BlobWriter : BinaryWriter
    {
        public BlobWriter(Stream s)
            : base(s)
        {

        }

        /// <summary>
        /// Pads with zero bytes up to count, and cuts a longer string to count bytes. Example: "Hi"
        /// with count 5 writes 'H', 'i', 0, 0, 0. Characters outside ASCII are written as '?'.
        /// </summary>
        public void WriteStringBytes(string s, int count)
        {

            byte[] bs = (new System.Text.ASCIIEncoding()).GetBytes(s);
            Write(bs, 0, Math.Min(bs.Length, count));
            for (int i = s.Length; i < count; i++)
            {
                Write((byte)0);
            }
        }

        /// <summary>
        /// Pads with 2-byte zeros up to count units, and cuts a longer string to count units; "Hi"
        /// with count 4 writes 8 bytes. Errors are logged and rethrown.
        /// </summary>
        public void WriteStringWChars(string s, int count)
        {
            try
            {
                byte[] bs = (new System.Text.UnicodeEncoding()).GetBytes(s);
                Write(bs, 0, Math.Min(bs.Length, count * 2));
                for (int i = s.Length; i < count; i++)
                {
                    Write((UInt16)0);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// The prefix holds the string length written, at most count, while the field after it is
        /// still count units long.
        /// </summary>
        public void WriteStringWCharsWithLen(string s, int count)
        {
            try
            {
                UInt16 strLen = (UInt16)Math.Min(s.Length, count);
                Write(strLen);
                WriteStringWChars(s, count);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                throw;
            }
        }
    }
}
