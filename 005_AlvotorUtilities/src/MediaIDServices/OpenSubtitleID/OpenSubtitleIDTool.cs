/*
 * Computes a 64-bit fingerprint of a file from its length and its first and last 64 KiB, returned
 * as 16 lowercase hex digits. The public overload opens the file, the stream overload does the
 * summing, and ToHexadecimal formats the bytes.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace Alvotor.Utilities.MediaIDServices.OpenSubtitleID
{
    public class OpenSubtitleIDTool
    {
        
        //---------------------------------------------------------------------
        static byte[] ComputeMovieHash(Stream input)
        {
            // Starts from the stream length and adds up to 8192 eight-byte words, read in platform
            // byte order, first from the start and then from the end. Overflow wraps in the
            // default unchecked context.
            long lhash, streamsize;
            streamsize = input.Length;
            lhash = streamsize;

            long i = 0;
            byte[] buffer = new byte[sizeof(long)];
            while(i < 8192 && input.Read(buffer, 0, 8) > 0)
            {
                i++;
                lhash += BitConverter.ToInt64(buffer, 0);
            }

            // The tail pass starts 65536 bytes before the end, so a 100000-byte file's tail starts
            // at 34464. A 10000-byte file starts at 0 instead, so its words are added twice.
            input.Position = Math.Max(0, streamsize - 8192 * sizeof(long));
            i = 0;
            while (i < 8192 && input.Read(buffer, 0, 8) > 0)
            {
                i++;
                lhash += BitConverter.ToInt64(buffer, 0);
            }

            input.Close();

            byte[] result = BitConverter.GetBytes(lhash);
            // On little-endian machines, reversing puts the most significant byte first, so a sum
            // of 31 prints as 000000000000001f.
            Array.Reverse(result);

            return result;
        }

        static string ToHexadecimal(byte[] bytes)
        {
            StringBuilder hexBuilder = new StringBuilder();

            for (int i = 0; i < bytes.Length; i++)
            {
                hexBuilder.Append(bytes[i].ToString("x2"));
            }

            return hexBuilder.ToString();
        }

        public static string ComputeMovieHash(FileInfo file)
        {
            if (file == null)
                throw new ArgumentNullException("file");

            byte[] result;
            using (Stream input = File.OpenRead(file.FullName))
            {
                result = ComputeMovieHash(input);
            }

            return ToHexadecimal(result);
        }
        
    }
}
