/*
 * Copies a source stream from its current position into a destination. Shortcuts use a
 * MemoryStream's underlying buffer directly to avoid an intermediate copy.
 */
using System;
using System.IO;

namespace Alvotor.Utilities.Extensions
{
    public static class StreamExtensions
    {
        public static void CopyTo(this Stream src, Stream dest)
        {
            // A seekable source gets a buffer no larger than what remains, capped at 8 KB. With
            // nothing left the buffer is empty and the first Read returns 0.
            int size = (src.CanSeek) ? Math.Min((int) (src.Length - src.Position), 0x2000) : 0x2000;
            var buffer = new byte[size];
            int count;
            do
            {
                count = src.Read(buffer, 0, buffer.Length);
                dest.Write(buffer, 0, count);
            } while (count != 0);
        }


        public static void CopyTo(this MemoryStream src, Stream dest)
        {
            try
            {
                // GetBuffer exposes the backing array, so with Length 10 and Position 4 the six
                // remaining bytes are written from offset 4, and Position then moves to the end as
                // a read would.
                dest.Write(src.GetBuffer(), (int)src.Position, (int)(src.Length - src.Position));
                src.Position = src.Length;
            }
            catch (UnauthorizedAccessException)
            {
                //we got an exception when we tried to use GetBuffer
                //this can happen when MemoryStream was created from 
                //non-resizable byte array
                CopyTo(src as Stream, dest);
            }
        }


        public static void CopyTo(this Stream src, MemoryStream dest)
        {
            if (src.CanSeek)
            {
                int pos = (int)dest.Position;
                // dest grows to its position plus the source's remaining bytes and the source
                // reads straight into that buffer. Data in dest past that point is dropped, and a
                // short read trims the length.
                int length = (int)(src.Length - src.Position) + pos;
                dest.SetLength(length);

                int read;
                while (pos < length && (read = src.Read(dest.GetBuffer(), pos, length - pos)) > 0)
                    pos += read;
                dest.SetLength(pos);
                dest.Position = pos;
            }
            else
                src.CopyTo(dest as Stream);
        }
    }
}
