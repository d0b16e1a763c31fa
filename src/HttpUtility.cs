/*
 * Percent-encodes and decodes URL text in UTF-8 and splits a URI query into a name-to-value
 * Hashtable. Encoding turns the string into UTF-8 bytes, rewrites each unsafe byte as a lowercase
 * %xx and each space as '+', then reads the result back as ASCII. Decoding walks the string once.
 * It feeds plain ASCII characters and %xx escapes as bytes, and %uxxxx escapes and other
 * characters as chars, into a UrlDecoder. The decoder turns pending bytes into characters through
 * the encoding whenever a char arrives or the result is read. GetUrlParams decodes each value this
 * way.
 */
using System;
using System.Text;
using System.Collections;

namespace RalvaVik
{
    public class HttpUtility
    {

        private static readonly NLog.Logger m_Log = NLog.LogManager.GetLogger("RalvaVik.HttpUtility");
        public static string UrlEncode(string str)
        {
            m_Log.Trace("UrlEncode(str = '{0}')", str);

            if (str == null) return null;

            return UrlEncode(str, System.Text.Encoding.UTF8);
        }

        public static string UrlDecode(string str)
        {
            if (str == null) return null;

            return UrlDecode(str,System.Text.Encoding.UTF8);

        }

        public static Hashtable GetUrlParams( Uri url )
        {
            m_Log.Trace("GetUrlParams(url = '{0}')", url);

            Hashtable table = new Hashtable();

            if (url == null) return table;

            // Uri.Query includes the leading '?', which Substring(1) removes. Example:
            // '?Id=5&name=a+b' gives id -> '5' and name -> 'a b'; only names are lowercased, and
            // only values are decoded.
            if (url.Query.Length < 1) return table;

            // An empty segment, as between '&&', adds an empty name mapped to an empty string.
            string[] pairs = url.Query.Substring(1).Split('&');
            foreach (string pair in pairs)
            {
                string[] nameValue = pair.Split('=');

                if (nameValue.Length == 0) continue;

                // A repeated name, also one differing only in case, keeps its last value. A pair
                // without '=' maps to an empty string, and text after a second '=' is dropped.
                table[nameValue[0].ToLower()] = nameValue.Length > 1 ? HttpUtility.UrlDecode(nameValue[1]) : string.Empty;
            }

            return table;

        }

        private static string GetString(byte[] bytes)
        {
            m_Log.Trace("GetString(bytes)");

            if (bytes == null)
            {
                throw new ArgumentNullException("bytes", Properties.Resources.ParameterIsNull);
            }

            // The encoded bytes are all ASCII, so ASCII decoding maps each byte to one character.
            return System.Text.Encoding.ASCII.GetString(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Collects decoded output: runs of raw bytes wait in m_ByteBuffer and are converted with
        /// m_Encoding only as a whole, so a multi-byte UTF-8 sequence written as several %xx
        /// escapes decodes to one character. Both buffers are sized to the input length, and each
        /// input character adds at most one byte or char.
        /// </summary>
        private class UrlDecoder
        {

            private readonly int m_BufferSize;

            private readonly char[] m_CharBuffer;

            private readonly System.Text.Encoding m_Encoding;

            private byte[] m_ByteBuffer;

            private int m_NumBytes;

            private int m_NumChars;

            internal UrlDecoder(int bufferSize, System.Text.Encoding encoding)
            {
                m_BufferSize = bufferSize;
                m_Encoding = encoding;
                m_CharBuffer = new char[bufferSize];
            }

            internal void AddByte(byte b)
            {
                if (m_ByteBuffer == null)
                    m_ByteBuffer = new byte[m_BufferSize];                                    
                m_ByteBuffer[m_NumBytes++] = b;
            }

            internal void AddChar(char ch)
            {
                // Pending bytes are decoded before the char is appended, which keeps the output in
                // input order.
                if (m_NumBytes > 0)
                    FlushBytes();
                m_CharBuffer[m_NumChars++] = ch;
            }

            private void FlushBytes()
            {
                if (m_NumBytes > 0)
                {
                    // GetChars writes after the chars already held and returns how many it wrote,
                    // which advances m_NumChars.
                    m_NumChars += m_Encoding.GetChars(m_ByteBuffer, 0, m_NumBytes, m_CharBuffer, m_NumChars);
                    m_NumBytes = 0;
                }
            }

            internal string GetString()
            {
                if (m_NumBytes > 0)
                    FlushBytes();
                return m_NumChars > 0 ? new string(m_CharBuffer, 0, m_NumChars) : string.Empty;
            }
        }


        private static byte[] UrlEncodeBytesToBytesInternal(byte[] bytes, int offset, int count, bool alwaysCreateReturnValue)
        {
            int unsafeCharacters = 0;
            int space = 0;
            for (int i = 0; i < count; i++)
            {

                char ch = (char)bytes[offset + i];

                if (ch == ' ')
                {
                    space++;
                }
                else
                {
                    if (!IsSafe(ch)) unsafeCharacters++;
                }
            }

            // With nothing to change, the caller's own array is returned; the only caller passes
            // false and the whole array.
            if (!alwaysCreateReturnValue && space == 0 && unsafeCharacters == 0)
                return bytes;

            // Each unsafe byte grows from one to three bytes, while a space stays one byte as '+'.
            // Example: 'a b/' is 4 bytes with 1 space and 1 unsafe byte, so the buffer holds 4 + 2
            // = 6 bytes: 'a+b%2f'.
            byte[] buffer = new byte[count + (unsafeCharacters * 2)];
            int position = 0;
            for (int i = 0; i < count; i++)
            {
                byte by = bytes[offset + i];
                // Each UTF-8 byte is tested on its own; bytes of 0x80 and above are never safe, so
                // 'ł' (C5 82) becomes '%c5%82'.
                char ch = (char)by;
                if (IsSafe(ch))
                {
                    buffer[position++] = by;
                }
                else
                    if (ch == ' ')
                    {
                        buffer[position++] = (byte)'+';
                    }
                    else
                    {
                        buffer[position++] = (byte)'%';
                        buffer[position++] = (byte)IntToHex((by >> 4) & 0xf);
                        buffer[position++] = (byte)IntToHex(by & 0xf);
                    }
            }
            return buffer;            
        }

        private static bool IsSafe(char input)
        {
            m_Log.Trace("IsSafe(input = '{0}')",input);

            if (   (input >= 'a' && input <= 'z') 
                || (input >= 'A' && input <= 'Z') 
                || (input >= '0' && input <= '9'))
            {
                return true;
            }

            // Besides letters and digits only ! ' ( ) * - . _ pass; '+', ',' and everything else
            // get escaped.
            switch (input)
            {
                case '!':
                case '\'':
                case '(':
                case ')':
                case '*':
                case '-':
                case '.':
                case '_':
                    return true;
                case '+':
                case ',':
                default:
                    return false;
            }

        }

        private static char IntToHex(int input)
        {
            m_Log.Trace("IntToHex(input = '{0}')", input);

            // Values 10-15 map to lowercase 'a'-'f'.
            if (input <= 9)
            {
                return (char)(input + '0');
            }
            else 
                return (char)((input - 10) + 'a');
        }

        private static string UrlEncode(string str, System.Text.Encoding e)
        {
            m_Log.Trace("UrlEncode(str = '{0}', e = {1})", str, e);

            if (str == null) return null;

            return GetString(UrlEncodeToBytes(str, e));
        }

        private static byte[] UrlEncodeToBytes(string str, System.Text.Encoding e)
        {
            m_Log.Trace("UrlEncodeToBytes(str = '{0}', e = {1})", str, e);

            if (str == null) return null;

            byte[] bytes = e.GetBytes(str);

            return UrlEncodeBytesToBytesInternal(bytes, 0, bytes.Length, false);

        }

        public static string UrlDecode(string str, System.Text.Encoding e)
        {
            if (str == null) return null;

            return UrlDecodeStringFromStringInternal(str, e);
        }

        private static string UrlDecodeStringFromStringInternal(string s, System.Text.Encoding e)
        {
            int length = s.Length;
            UrlDecoder helper = new UrlDecoder(length, e);
            for (int i = 0; i < length; i++)
            {
                char ch = s[i];
                if (ch == '+')
                    ch = ' ';
                else
                    if ((ch == '%') && (i < (length - 2)))
                    {
                        // '%u' needs four hex digits after it (i < length - 5) and yields one
                        // UTF-16 char directly; '%xx' needs two (i < length - 2) and yields one
                        // byte. A '%u' without room for four digits goes to the '%xx' branch,
                        // where 'u' is not hex.
                        if ((s[i + 1] == 'u') && (i < (length - 5)))
                        {
                            int digit1 = HexToInt(s[i + 2]);
                            int digit2 = HexToInt(s[i + 3]);
                            int digit3 = HexToInt(s[i + 4]);
                            int digit4 = HexToInt(s[i + 5]);
                            if (((digit1 >= 0) && (digit2 >= 0)) && ((digit3 >= 0) && (digit4 >= 0)))
                            {
                                ch = (char)((((digit1 << 12) | (digit2 << 8)) | (digit3 << 4)) | digit4);
                                i += 5;
                                helper.AddChar(ch);
                                continue;
                            }
                        }
                        else
                        {
                            int high = HexToInt(s[i + 1]);
                            int low = HexToInt(s[i + 2]);
                            if ((high >= 0) && (low >= 0))
                            {
                                byte b = (byte)((high << 4) | low);
                                i += 2;
                                helper.AddByte(b);
                                continue;
                            }
                        }
                    }

                // Reached by ordinary characters and by escapes that did not parse, so '%zz' or a
                // trailing '%4' keeps its '%' literally. Characters below 0x80 go in as bytes and
                // join any pending byte run, and others go in as chars. Example: '%c5%82' adds
                // bytes C5 and 82, which UTF-8 decodes together as 'ł'.
                if ((ch & 0xff80) == 0)
                {
                    helper.AddByte((byte)ch);
                }
                else
                {
                    helper.AddChar(ch);
                }
            }

            return helper.GetString();
        }

        private static int HexToInt(char h)
        {
            if (h >= '0' && h <= '9') return (h - '0');
            if (h >= 'a' && h <= 'f') return (h - 'a' + 10);
            if (h >= 'A' && h <= 'F') return (h - 'A' + 10);
            // -1 marks a non-hex character; the caller checks every digit for a negative value
            // before using any.
            return -1;
        }

    }
    
}
