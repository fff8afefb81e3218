/*
 * Checks LanvoDex's string helpers, its JSON encryption and its Triple DES decryptors. .NET's own
 * TripleDES is used as the reference that produces ciphertext for the decryptors to read.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LanvoDex;
using LanvoDex.Cryptography;
using Xunit;

namespace GallaBex.Tests
{
    public class LanvoDexTests
    {
        const string Key = "0123456789ABCDEFFEDCBA9876543210";

        /// <summary>
        /// A 16-byte key is extended to 24 bytes by repeating its first 8 bytes; encryption uses a
        /// zero IV and zero padding, so the decryptors are tested under those conditions.
        /// </summary>
        static byte[] FrameworkEncryptCBC(byte[] pData, byte[] pKey)
        {
            using (var lTdes = TripleDES.Create())
            {
                lTdes.Key = pKey.Length == 16 ? pKey.Concat(pKey.Take(8)).ToArray() : pKey;
                return lTdes.EncryptCbc(pData, new byte[8], PaddingMode.Zeros);
            }
        }

        [Fact]
        public void IceEncryptionRoundTripsWithARandomKeyEachTime()
        {
            var lJson = "{\"Phone\":\"2015550100\",\"PIN\":\"1234\"}";
            var lFirst = lJson.Encrypt();
            var lSecond = lJson.Encrypt();
            // Two encryptions of the same text differ, yet each one decrypts to the original.
            Assert.NotEqual(lFirst, lSecond);
            Assert.DoesNotContain("2015550100", lFirst);
            Assert.Equal(lJson, lFirst.Decrypt());
            Assert.Equal(lJson, lSecond.Decrypt());
            // Decrypt gives back what it cannot read.
            Assert.Equal("", "".Decrypt());
        }

        [Theory]
        [InlineData("2015550100", "(201) 555-0100")]
        [InlineData("(201) 555-0100 1234", "(201) 555-0100 x1234")]
        [InlineData("", "")]
        public void FormattedPhoneNumber(string pPhone, string pExpected)
        {
            // Ten digits get area code brackets and a dash, trailing digits after the number
            // become an x extension, and an empty string stays empty.
            Assert.Equal(pExpected, pPhone.FormattedPhoneNumber());
        }

        [Fact]
        public void StringRules()
        {
            // Left and Right return the whole string when asked for more characters than it has,
            // and Right returns null for null.
            Assert.Equal("12", "12345".Left(2));
            Assert.Equal("45", "12345".Right(2));
            Assert.Equal("123", "123".Left(5));
            Assert.Null(((string)null).Right(2));
            Assert.True("driver.one@ride-service.com".IsEmail());
            Assert.False("driver@service".IsEmail());
            Assert.False("driver one@service.com".IsEmail());
            Assert.True("AB12 cd,3".IsAlphaNumeric());
            Assert.False("AB-12".IsAlphaNumeric());
            // A 16-digit number keeps its first digit and last five and masks the rest; a 10-digit
            // string is shown unchanged.
            Assert.Equal("4**********11111", "4111111111111111".CardNumberDisplay());
            Assert.Equal("1234567890", "1234567890".CardNumberDisplay());
        }

        [Fact]
        public void RenveDexTdesDecryptCbcReadsFrameworkTripleDes()
        {
            var lText = "%B4111111111111111^DOE/JOHN^2912101?;4111111111111111=2912101?";
            var lEnc = FrameworkEncryptCBC(Encoding.ASCII.GetBytes(lText), Convert.FromHexString(Key));
            // DecryptCBC takes the data and the key as hex strings and returns text.
            var lPlain = RenveDexCrypto.TDES.DecryptCBC(Convert.ToHexString(lEnc), Key);
            Assert.Equal(lText, lPlain);
            // A three-key (24-byte) key is applied third key first.
            var lKey3 = Key + "1122334455667788";
            lEnc = FrameworkEncryptCBC(Encoding.ASCII.GetBytes(lText), Convert.FromHexString(lKey3));
            Assert.Equal(lText, RenveDexCrypto.TDES.DecryptCBC(Convert.ToHexString(lEnc), lKey3));
            // Data that is not a whole number of blocks gives nothing back.
            Assert.Equal("", RenveDexCrypto.TDES.DecryptCBC("0011223344", Key));
        }

        [Fact]
        public void MyTdesDecryptsEcbAndCbc()
        {
            var lKey = Convert.FromHexString(Key);
            var lData = Encoding.ASCII.GetBytes("ABCDEFGH12345678");
            // MyTDES.Decrypt is given the 16-byte key and reads ECB data that was encrypted with
            // the key extended to 24 bytes.
            Assert.Equal(lData, MyTDES.Decrypt(MyTDES.EncryptECB(lData, lKey.Concat(lKey.Take(8)).ToArray()), lKey));
            Assert.Equal(lData, MyTDES.DecryptCBC(FrameworkEncryptCBC(lData, lKey), lKey));
        }
    }
}
