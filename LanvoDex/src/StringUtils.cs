/*
 * String extensions for phone and card display, simple checks, slicing, and conversion between
 * text, ASCII bytes, signed bytes and hex. Encrypt and Decrypt wrap a level-0 IceKey, which relies
 * on the hex, ASCII and random-key helpers here.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;


namespace LanvoDex
{

    public static class StringUtils
    {

        /// <summary>
        /// Removes only spaces, hyphens, parentheses and dots, so "(555) 010-2000" becomes
        /// "5550102000" while a "+" stays.
        /// </summary>
        public static string CleanPhoneNumbers(string pPhone)
        {
            if (pPhone == null)
                return null;
            pPhone = pPhone.Replace(" ", "");
            pPhone = pPhone.Replace("-", "");
            pPhone = pPhone.Replace("(", "");
            pPhone = pPhone.Replace(")", "");
            pPhone = pPhone.Replace(".", "");
            return pPhone;
        }

        public static bool IsEmail(this string pEmail)
        {
            Regex rx = new System.Text.RegularExpressions.Regex(@"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$");
            return rx.Match(pEmail).Success;

        }

        /// <summary>
        /// Pads the cleaned digits to 14 characters and cuts them at 3, 6 and 10. For example,
        /// "5550102000" gives "(555) 010-2000 x    "; its trimmed form ends in " x", so only the
        /// first 14 characters are kept. Null or blank input gives "".
        /// </summary>
        public static string FormattedPhoneNumber(this string pPhoneNumber)
        {

            StringBuilder lbPhone = new StringBuilder();

            if (!pPhoneNumber.IsNullOrEmpty())
            {

                pPhoneNumber = CleanPhoneNumbers(pPhoneNumber);
                pPhoneNumber = pPhoneNumber.PadRight(14,' ');

                lbPhone.Append("(");
                lbPhone.Append(pPhoneNumber.Substring(0, 3));
                lbPhone.Append(") ");
                lbPhone.Append(pPhoneNumber.Substring(3, 3));
                lbPhone.Append("-");
                lbPhone.Append(pPhoneNumber.Substring(6, 4));
                lbPhone.Append(" x");
                lbPhone.Append(pPhoneNumber.Substring(10));


                if (lbPhone.ToString().Trim().EndsWith(" x", StringComparison.CurrentCultureIgnoreCase))
                {
                    string tempPhoneNo = lbPhone.ToString().Substring(0, lbPhone.ToString().Trim().Length - 2);
                    lbPhone.Remove(0, lbPhone.Length);
                    lbPhone.Append(tempPhoneNo);
                }
            }

            return lbPhone.ToString();
        }


        /// <summary>
        /// Null strings, blank strings and strings no longer than pLength come back as given;
        /// "ABCDEFGH" with 3 gives "FGH".
        /// </summary>
        public static string Right(this string pText, int pLength)
        {
            if (pText.IsNullOrEmpty())
                return pText;
            if (pText.Length <= pLength)
                return pText;
            return pText.Substring(pText.Length - pLength);
        }

        /// <summary>
        /// Mirrors Right from the other end: "ABCDEFGH" with 3 gives "ABC".
        /// </summary>
        public static string Left(this string pText, int pLength)
        {
            if (pText.IsNullOrEmpty())
                return pText;
            if (pText.Length <= pLength)
                return pText;
            return pText.Substring(0, pLength);
        }

        /// <summary>
        /// NumberStyles.Any with invariant formatting also accepts forms such as "1,000", "1e3" and
        /// "(5)".
        /// </summary>
        public static bool IsNumeric(this string pNumber)
        {
            Double result;
            if (IsNullOrEmpty(pNumber))
                return false;
            try
            {
                bool success = Double.TryParse(pNumber, System.Globalization.NumberStyles.Any,
                                                    System.Globalization.NumberFormatInfo.InvariantInfo, out result);
                return success;

            }
            catch (System.Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// Whitespace-only text counts as empty, and as an extension it may be called on a null
        /// reference.
        /// </summary>
        public static bool IsNullOrEmpty(this string pText)
        {
            if (String.IsNullOrEmpty(pText) || pText.Trim().Equals(""))
            {
                return true;
            }
            return false;
        }



        public static string Spacer(int pLen)
        {
            string lbString = "";
            for (int i = 0; i < pLen; i++)
            {
                lbString += " ";
            }
            return lbString;
        }

        /// <summary>
        /// Gives one byte per character, and characters outside ASCII become '?'. IceKey's block
        /// padding relies on this one-to-one count.
        /// </summary>
        public static byte[] StrToByteArray(string pText)
        {

            Encoding enc = new ASCIIEncoding();
            return enc.GetBytes(pText);

        }

        public static sbyte[] StrToSByteArray(string pText)
        {
            var bytes = StrToByteArray(pText);
            var sBytes = new sbyte[bytes.Length];

            for (int i = 0; i < bytes.Length; i++)
                sBytes[i] = (sbyte)bytes[i];

            return sBytes;
        }

        public static string SBytesToHex(this sbyte[] sbytes)
        {
            return SBytesToHex(sbytes, "");
        }

        /// <summary>
        /// Writes two upper-case hex digits per value and puts the separator after each one, the
        /// last included: {10, -1} with "-" gives "0A-FF-".
        /// </summary>
        public static string SBytesToHex(this sbyte[] sbytes, string separator)
        {
            string output = "";

            for (int i = 0; i < sbytes.Length; i++)
            {
                output = output + sbytes[i].ToString("X2") + separator;
            }
            return output;
        }

        /// <summary>
        /// The first pass turns hex digits into 4-bit values and skips any other character. The
        /// second pass joins neighbouring values into bytes in the same buffer. For example,
        /// "0a:1B" gives 0x0A and 0x1B; an odd last digit is dropped.
        /// </summary>
        public static byte[] ToHexBytes(this string input)
        {

            byte[] b;

            char[] c = input.ToCharArray();

            b = new byte[c.Length];

            int j = 0;

            int x = 0;

            for (; j < (c.Length); j++)
            {

                if (c[j] >= '0' && c[j] <= '9')
                {

                    b[x++] = (byte)(c[j] - '0');

                }

                else if (c[j] >= 'a' && c[j] <= 'f')
                {

                    b[x++] = (byte)(c[j] - 'a' + 10);

                }

                else if (c[j] >= 'A' && c[j] <= 'F')
                {

                    b[x++] = (byte)(c[j] - 'A' + 10);

                }

            } x /= 2; j = 0;

            for (; j < x; j++)
            {

                // b[2j] and b[2j+1] sit at or after j, so they are read before anything overwrites
                // them.
                b[j] = (byte)(((b[2 * j] << 4) & 0xf0) | (b[2 * j + 1] & 0x0f));

            }

            if (x > 0) Array.Resize(ref b, x);

            else b = new byte[0];

            return b;

        }

        /// <summary>
        /// Signed hex parsing maps "FF" to -1, matching SBytesToHex; an odd-length string throws on
        /// its last pair.
        /// </summary>
        public static sbyte[] HexToSBytes(string pHex)
        {
            sbyte[] final = new sbyte[pHex.Length / 2];

            int z = 0;
            for (int x = 0; x < pHex.Length; x += 2)
            {
                sbyte sbyteValue = sbyte.Parse((pHex.Substring(x, 2)), System.Globalization.NumberStyles.HexNumber);
                final[z++] = sbyteValue;
            }

            return final;
        }

        /// <summary>
        /// Repeats pChar once per missing character, so "7" with 3 and "0" gives "007".
        /// </summary>
        public static string PadLeft(string pText, int pLen, string pChar)
        {
            if (pText.Length >= pLen)
                return pText;

            int len = pLen - pText.Length;
            String final = "";
            for (int x = 0; x < len; x++)
            {
                final += pChar;
            }

            return final + pText;


        }

        private static string HEX_KEY = "1234567890abcdef";

        /// <summary>
        /// Picks from digits and lower-case a to f; IceKey upper-cases the result.
        /// </summary>
        public static string GenerateRandomHex(int pLen)
        {
            System.Random rand = new Random((int)DateTime.Now.Ticks);

            string hexCode = "";

            for (int x = 0; x < pLen; x++)
            {
                string c = HEX_KEY.Substring(rand.Next(HEX_KEY.Length), 1);
                hexCode += c;
            }
            return hexCode;
        }

        /// <summary>
        /// The output is the hex ciphertext plus 8 key characters, and it differs on every call.
        /// </summary>
        public static string Encrypt(this string pFieldData)
        {
            IceKey ice = new IceKey(0);
            return ice.Encrypt(pFieldData);
        }

        /// <summary>
        /// Null or empty input passes through, and any failure while decrypting returns the input
        /// unchanged.
        /// </summary>
        public static string Decrypt(this string pFieldData)
        {

            if (string.IsNullOrEmpty(pFieldData))
                return pFieldData;

            try
            {
                IceKey ice = new IceKey(0);
                return ice.Decrypt(pFieldData);
            }
            catch (System.Exception) { }

            return pFieldData;
        }

        /// <summary>
        /// Longer than 10 characters shows the first character, ten asterisks and the last five, so
        /// "1234567890123456" becomes "1**********23456".
        /// </summary>
        public static string CardNumberDisplay(this string pCardNo)
        {
            if (pCardNo.Length > 10)
            {
                String textX = new string('*', 10);
                return pCardNo.Left(1) + textX + pCardNo.Right(5);
            }
            return pCardNo;
        }

        /// <summary>
        /// Accepts letters, digits, whitespace and commas only; the empty string matches.
        /// </summary>
        public static bool IsAlphaNumeric(this string strToCheck)
        {
            
            Regex rg = new Regex(@"^[a-zA-Z0-9\s,]*$");
            return rg.IsMatch(strToCheck);
        }
    }



}
