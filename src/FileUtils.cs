using System;
using System.Text;

namespace csv2excel
{
    public static class FileUtils
    {
        /// <summary>
        /// Guesses the encoding of a sample of Japanese text: ISO-2022-JP, UTF-8, Shift_JIS or
        /// EUC-JP. Plain ASCII and an empty sample read as UTF-8, and so does a BOM. Returns null when the bytes fit
        /// none of them, as binary data does. A multi-byte character cut at the end of the sample
        /// is accepted.
        /// </summary>
        public static Encoding GetEncode(byte[] bytes)
        {
            bool isAscii = true;
            bool hasEscape = false;
            for (int i = 0; i < bytes.Length; i++)
            {
                byte b = bytes[i];
                // Control codes other than tab, line breaks, form feed and escape mean binary data.
                if ((b < 0x20 && b != 0x09 && b != 0x0A && b != 0x0D && b != 0x0C && b != 0x1B) || b == 0x7F) return null;
                if (b >= 0x80) isAscii = false;
                // ISO-2022-JP switches character sets with ESC $ and ESC ( sequences.
                if (b == 0x1B && i + 1 < bytes.Length && (bytes[i + 1] == '$' || bytes[i + 1] == '(')) hasEscape = true;
            }
            if (isAscii) return hasEscape ? Encoding.GetEncoding("iso-2022-jp") : new UTF8Encoding(false);
            if (IsUtf8(bytes)) return new UTF8Encoding(false);

            // Both may fit, as EUC-JP kana also read as Shift_JIS half-width katakana; the one
            // that finds more double-byte characters wins, and a tie goes to Shift_JIS.
            int sjis = CountShiftJis(bytes);
            int euc = CountEucJp(bytes);
            if (sjis < 0 && euc < 0) return null;
            return (euc > sjis) ? Encoding.GetEncoding("euc-jp") : Encoding.GetEncoding("shift_jis");
        }

        static bool IsUtf8(byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                byte b = bytes[i];
                int follow;
                if (b < 0x80) continue;
                else if (b >= 0xC2 && b <= 0xDF) follow = 1;
                else if (b >= 0xE0 && b <= 0xEF) follow = 2;
                else if (b >= 0xF0 && b <= 0xF4) follow = 3;
                else return false;
                for (int j = 1; j <= follow && i + j < bytes.Length; j++)
                {
                    if ((bytes[i + j] & 0xC0) != 0x80) return false;
                }
                i += follow;
            }
            return true;
        }

        // Returns the number of double-byte characters, or -1 if the bytes are not Shift_JIS.
        static int CountShiftJis(byte[] bytes)
        {
            int count = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                byte b = bytes[i];
                if (b < 0x80 || (b >= 0xA1 && b <= 0xDF)) continue;
                if (!((b >= 0x81 && b <= 0x9F) || (b >= 0xE0 && b <= 0xFC))) return -1;
                if (i + 1 == bytes.Length) break;
                byte t = bytes[++i];
                if (t < 0x40 || t == 0x7F || t > 0xFC) return -1;
                count++;
            }
            return count;
        }

        // Returns the number of multi-byte characters, or -1 if the bytes are not EUC-JP.
        static int CountEucJp(byte[] bytes)
        {
            int count = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                byte b = bytes[i];
                if (b < 0x80) continue;
                // 0x8E leads a half-width katakana, 0x8F a three-byte JIS X 0212 character.
                int follow = (b == 0x8F) ? 2 : 1;
                if (b != 0x8E && b != 0x8F && (b < 0xA1 || b == 0xFF)) return -1;
                for (int j = 1; j <= follow && i + j < bytes.Length; j++)
                {
                    if (bytes[i + j] < 0xA1 || bytes[i + j] == 0xFF) return -1;
                }
                i += follow;
                count++;
            }
            return count;
        }
    }
}
