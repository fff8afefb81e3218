/*
 * Runs raw triple-DES block operations through .NET's TripleDESCryptoServiceProvider with no
 * padding: ECB and CBC decryption that widen a 16-byte key to 24 bytes, and ECB encryption that
 * uses the key as given. Each call creates and disposes its own provider and transform, so no
 * state is shared between calls.
 */
using System.Security.Cryptography;

namespace LanvoDex.Cryptography
{
    public static class MyTDES
    {
        public static byte[] Decrypt(byte[] Data, byte[] Key)
        {
            byte[] IV = new byte[8];
            // A 16-byte key K1K2 becomes K1K2K1. Any other length copies the first 24 bytes, so a
            // longer key is cut short and a shorter one makes the loop throw
            // IndexOutOfRangeException.
            byte[] TrueKey = new byte[24];
            //以下為金鑰不為24碼時需補滿到24碼的動作
            if (Key.Length == 16)
            {
                for (int i = 0; i < 16; i++)
                    TrueKey[i] = Key[i];
                for (int i = 0; i < 8; i++)
                    TrueKey[16+i] = Key[i];
            }
            else
            {
                for (int i = 0; i < 24; i++)
                    TrueKey[i] = Key[i];
            }

            //以下為解密動作
            using TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            // ECB ignores the IV set below. With PaddingMode.None, Data must be a multiple of 8
            // bytes or TransformFinalBlock throws.
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.None;
            tdes.KeySize = 192;
            tdes.Key = TrueKey;
            tdes.IV = IV;
            using ICryptoTransform cTransform = tdes.CreateDecryptor();
            return cTransform.TransformFinalBlock(Data, 0, Data.Length);
        }
        public static byte[] DecryptCBC(byte[] Data, byte[] Key)
        {
            byte[] IV = new byte[8];
            byte[] TrueKey = new byte[24];
            //以下為金鑰不為24碼時需補滿到24碼的動作
            if (Key.Length == 16)
            {
                for (int i = 0; i < 16; i++)
                    TrueKey[i] = Key[i];
                for (int i = 0; i < 8; i++)
                    TrueKey[16 + i] = Key[i];
            }
            else
            {
                for (int i = 0; i < 24; i++)
                    TrueKey[i] = Key[i];
            }

            //以下為解密動作
            using TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Mode = CipherMode.CBC;
            tdes.Padding = PaddingMode.None;
            tdes.KeySize = 192;
            tdes.Key = TrueKey;
            // The IV array is freshly allocated and so all zero bytes, which makes the first
            // plaintext block the bare decryption of the first ciphertext block.
            tdes.IV = IV;
            using ICryptoTransform cTransform = tdes.CreateDecryptor();
            return cTransform.TransformFinalBlock(Data, 0, Data.Length);
        }
        /// <summary>
        /// There is no 16-to-24 expansion here, so key must already be a length the provider
        /// accepts, and input must be a multiple of 8 bytes.
        /// </summary>
        public static byte[] EncryptECB(byte[] input, byte[] key)
        {
            using TripleDESCryptoServiceProvider TDES = new TripleDESCryptoServiceProvider();
            TDES.Key = key;
            TDES.Mode = CipherMode.ECB;
            TDES.Padding = PaddingMode.None;
            using ICryptoTransform DESEncrypt = TDES.CreateEncryptor();
            return DESEncrypt.TransformFinalBlock(input, 0, input.Length);
        }
    }
}
