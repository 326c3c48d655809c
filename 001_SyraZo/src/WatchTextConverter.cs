using System;
using System.Text;

namespace SyraZo
{
    /// <summary>
    /// Converts text to the watch's fixed-length, zero-padded byte form and back.
    /// </summary>
    public static class WatchTextConverter
    {
        /// <summary>
        /// Encodes the text into exactly length bytes; text that does not fit is cut at a
        /// character boundary.
        /// </summary>
        public static byte[] GetBinary(string text, int length)
        {
            var binary = new byte[length];
            int used = 0;
            foreach (var element in (text ?? string.Empty).EnumerateRunes())
            {
                int size = element.Utf8SequenceLength;
                if (used + size > length)
                    break;
                element.EncodeToUtf8(binary.AsSpan(used));
                used += size;
            }
            return binary;
        }

        /// <summary>
        /// Decodes the text that starts at offset and ends at the first zero byte or the end.
        /// </summary>
        public static string GetText(byte[] binary, int offset)
        {
            int end = Array.IndexOf(binary, (byte)0, offset);
            return Encoding.UTF8.GetString(binary, offset, (end < 0 ? binary.Length : end) - offset);
        }
    }
}
