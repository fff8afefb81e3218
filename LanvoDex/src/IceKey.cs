/*
 * Encrypts and decrypts 8-byte blocks with a Feistel cipher, and wraps that for strings as hex
 * text. The four lookup boxes in spBox are built from the static tables on the first construction
 * and shared by all instances. Each instance keeps its own key schedule, sized by the level. Block
 * Encrypt and Decrypt need SetKey first; the string methods call SetKey, work 8 bytes at a time
 * and then Clear the schedule, so one instance can serve several keys.
 */
using System;
using System.Text;

namespace LanvoDex
{
    internal class IceKey
    {

        private int size;

        private int rounds;

        /// <summary>
        /// One row per round holds three 20-bit words: words 0 and 1 are XORed into the mixed
        /// halves, and word 2 chooses which bits swap.
        /// </summary>
        private int[][] keySchedule;

        private static bool spBoxInitialised = false;

        private static int[][] spBox;

        private static int[][] sMod = new int[][] { new int[]{ 333, 313, 505, 369 }, new int[]{ 379, 375, 319, 391 }, new int[]{ 361, 445, 451, 397 }, new int[]{ 397, 425, 395, 505 } };

        private static int[][] sXor = new int[][] { new int[]{ 131, 133, 155, 205 }, new int[]{ 204, 167, 173, 65 }, new int[]{ 75, 46, 212, 51 }, new int[]{ 234, 203, 46, 4 } };

        private static int[] pBox = new int[]{ 1, 128, 1024, 8192, 524288, 2097152, 16777216, 1073741824, 8, 32, 256, 16384, 65536, 8388608, 67108864, 536870912, 4, 16, 512, 32768, 131072, 4194304, 134217728, 268435456, 2, 64, 2048, 4096, 262144, 1048576, 33554432, -2147483648 };

        private static int[] keyrot = new int[]{ 0, 1, 2, 3, 2, 1, 3, 0, 1, 3, 2, 0, 3, 1, 0, 2 };

        /// <summary>
        /// Multiplies in GF(2^8) by shift and add: each set bit of b XORs the current a into res,
        /// and whenever a passes 8 bits it is reduced by XOR with m.
        /// </summary>
        private int gf_mult(int a, int b, int m)
        {
            int res = 0;
            while (b != 0)
            {
                if ((b & 1) != 0)
                {
                    res ^= a;
                }
                a <<= 1;
                b = b.RightShift(1);
                if (a >= 256)
                {
                    a ^= m;
                }
            }
            return res;
        }

        /// <summary>
        /// Computes b^7 with four products, b^2, b^3, b^6 and then b^7; zero returns 0 at once.
        /// </summary>
        private int gf_exp7(int b, int m)
        {
            int x;
            if (b == 0)
            {
                return 0;
            }
            x = gf_mult(b, b, m);
            x = gf_mult(b, x, m);
            x = gf_mult(x, x, m);
            return gf_mult(b, x, m);
        }

        /// <summary>
        /// ORs pBox[i] into the result for each set bit i of x. The logical RightShift lets a
        /// negative x reach zero after 32 steps, where &gt;&gt; would keep the sign bit set
        /// forever.
        /// </summary>
        private int perm32(int x)
        {
            int res = 0;
            int i = 0;
            while (x != 0)
            {
                if ((x & 1) != 0)
                {
                    res |= pBox[i];
                }
                i++;
                x = x.RightShift(1);
            }
            return res;
        }

        private void spBoxInit()
        {
            int i;
            spBox = new int[4][];
            for (i = 0; i < 4; i++)
            {
                spBox[i] = new int[1024];
            }
            for (i = 0; i < 1024; i++)
            {
                // Bits 1 to 8 of i give the column and bits 0 and 9 give the row, so i = 513 gives
                // column 0 and row 1 | 2 = 3.
                int col = (i >> 1) & 255;
                int row = (i & 1) | ((i & 512) >> 8);
                int x = gf_exp7(col ^ sXor[0][row], sMod[0][row]) << 24;
                spBox[0][i] = perm32(x);
                x = gf_exp7(col ^ sXor[1][row], sMod[1][row]) << 16;
                spBox[1][i] = perm32(x);
                x = gf_exp7(col ^ sXor[2][row], sMod[2][row]) << 8;
                spBox[2][i] = perm32(x);
                x = gf_exp7(col ^ sXor[3][row], sMod[3][row]);
                spBox[3][i] = perm32(x);
            }
        }

        public IceKey(int level)
        {
            int i;
            if (!spBoxInitialised)
            {
                spBoxInit();
                spBoxInitialised = true;
            }
            // Levels below 1 all give the 8-round variant with one 8-byte key part; level 2 gives
            // 32 rounds and a 16-byte key.
            if (level < 1)
            {
                size = 1;
                rounds = 8;
            }
            else
            {
                size = level;
                rounds = level * 16;
            }
            keySchedule = new int[rounds][];
            for (i = 0; i < rounds; i++)
            {
                keySchedule[i] = new int[3];
            }
        }

        /// <summary>
        /// Builds eight rows starting at n, with 60 bits each. Each of the 15 passes takes one bit
        /// from every kb word, and j % 3 rotates the passes over words 0, 1 and 2, so each word
        /// gets 20 bits. Each taken bit goes back in, inverted, at the top of its kb word. Because
        /// kb is changed in place, later calls continue from that rotated state.
        /// </summary>
        private void ScheduleBuild(int[] kb, int n, int krot_idx)
        {
            int i;
            for (i = 0; i < 8; i++)
            {
                int j;
                int kr = keyrot[krot_idx + i];
                // subkey is the same array as this row, so clearing the row below also clears what
                // the shifts build on.
                int[] subkey = keySchedule[n + i];
                for (j = 0; j < 3; j++)
                {
                    keySchedule[n + i][j] = 0;
                }
                for (j = 0; j < 15; j++)
                {
                    int k;
                    int curr_sk = j % 3;
                    for (k = 0; k < 4; k++)
                    {
                        int curr_kb = kb[(kr + k) & 3];
                        int bit = curr_kb & 1;
                        // Left shift the the bit onto the right of subkey.
                        subkey[curr_sk] = (subkey[curr_sk] << 1) | bit;
                        // Right shift the bit off the base keyb, and place it leftmost.
                        kb[(kr + k) & 3] = ((curr_kb >> 1) | ((bit ^ 1) << 15));
                    }
                }
            }
        }


        /// <summary>
        /// Packs the key big-endian, two bytes per kb word, with the first pair going into kb[3].
        /// Above level 0, each 8-byte part fills eight rows from the front and eight from the back;
        /// at level 1 these are rows 0 to 7 with keyrot 0 to 7 and rows 8 to 15 with keyrot 8 to
        /// 15. A key shorter than 8 * size bytes throws IndexOutOfRangeException.
        /// </summary>
        public void SetKey(sbyte[] key)
        {
            int i;
            int[] kb = new int[4];
            if (rounds == 8)
            {
                for (i = 0; i < 4; i++)
                {
                    kb[3 - i] = ((key[i * 2] & 255) << 8) | (key[i * 2 + 1] & 255);
                }
                ScheduleBuild(kb, 0, 0);
                return;
            }
            for (i = 0; i < size; i++)
            {
                int j;
                for (j = 0; j < 4; j++)
                {
                    kb[3 - j] = ((key[i * 8 + j * 2] & 255) << 8) | (key[i * 8 + j * 2 + 1] & 255);
                }
                ScheduleBuild(kb, i * 8, 0);
                ScheduleBuild(kb, rounds - 8 - i * 8, 8);
            }
        }

        /// <summary>
        /// Zeroes the whole schedule, so any block call after this needs a fresh SetKey.
        /// </summary>
        public void Clear()
        {
            int i;
            int j;
            for (i = 0; i < rounds; i++)
            {
                for (j = 0; j < 3; j++)
                {
                    keySchedule[i][j] = 0;
                }
            }
        }

        /// <summary>
        /// Expands p into two 20-bit values, then mixes in the subkey and looks up four 10-bit
        /// pieces. r10bits puts bits 16 to 25 under bits 24 to 31 and 0 to 1; l10bits puts bits 0
        /// to 9 under bits 8 to 17.
        /// </summary>
        private int RoundFunc(int p, int[] subkey)
        {
            int r10bits = (p.RightShift(16) & 1023) | ((p.RightShift(14) | (p << 18)) & 1047552);
            int l10bits = (p & 1023) | ((p << 2) & 1047552);
            // Conditional swap: where subkey[2] has a 1, al takes the l10bits bit and ar takes the
            // r10bits bit; where it has a 0, the reverse.
            int al = subkey[2] & (r10bits ^ l10bits);
            int ar = al ^ l10bits;
            al ^= r10bits;
            al ^= subkey[0];
            ar ^= subkey[1];
            // al and ar are at most 20 bits, so both 10-bit halves index within the 1024-entry
            // boxes.
            return spBox[0][al.RightShift(10)] | spBox[1][al & 1023] | spBox[2][ar.RightShift(10)] | spBox[3][ar & 1023];
        }

        /// <summary>
        /// Works on two big-endian 32-bit halves and applies rounds in pairs. Writing r before l at
        /// the end lets Decrypt run the same steps with the rounds reversed.
        /// </summary>
        public void Encrypt(sbyte[] plaintext, sbyte[] ciphertext)
        {
            int i;
            int l = 0;
            int r = 0;
            for (i = 0; i < 4; i++)
            {
                l |= (plaintext[i] & 255) << (24 - i * 8);
                r |= (plaintext[i + 4] & 255) << (24 - i * 8);
            }
            for (i = 0; i < rounds; i += 2)
            {
                l ^= RoundFunc(r, keySchedule[i]);
                r ^= RoundFunc(l, keySchedule[i + 1]);
            }
            for (i = 0; i < 4; i++)
            {
                ciphertext[3 - i] = (sbyte)(r & 255);
                ciphertext[7 - i] = (sbyte)(l & 255);
                r = r.RightShift(8);
                l = l.RightShift(8);
            }
        }

        /// <summary>
        /// Walks the schedule from the last round down, so under the same key it returns what
        /// Encrypt was given.
        /// </summary>
        public void Decrypt(sbyte[] ciphertext, sbyte[] plaintext)
        {
            int i;
            int l = 0;
            int r = 0;
            for (i = 0; i < 4; i++)
            {
                l |= (ciphertext[i] & 255) << (24 - i * 8);
                r |= (ciphertext[i + 4] & 255) << (24 - i * 8);
            }
            for (i = rounds - 1; i > 0; i -= 2)
            {
                l ^= RoundFunc(r, keySchedule[i]);
                r ^= RoundFunc(l, keySchedule[i - 1]);
            }
            for (i = 0; i < 4; i++)
            {
                plaintext[3 - i] = (sbyte)(r & 255);
                plaintext[7 - i] = (sbyte)(l & 255);
                r = r.RightShift(8);
                l = l.RightShift(8);
            }
        }

        /// <summary>
        /// Uses a new random key on each call, so equal text encrypts differently; the key rides
        /// along as the last 8 characters of the result.
        /// </summary>
        public string Encrypt(string pText)
        {
            string hexKey = StringUtils.GenerateRandomHex(8).ToUpper();
            return this.Encrypt(pText, hexKey) + hexKey;
        }

        /// <summary>
        /// Padding is 8 - Length % 8 spaces, so already aligned text gets a full 8. For example,
        /// "hello" becomes 8 characters, which is one block and 16 hex characters.
        /// </summary>
        public string Encrypt(string pText, string pKey)
        {
            int x = 0;
   
            int len = pText.Length % 8;
            pText += StringUtils.Spacer(8 - len);

            sbyte[] cipherText = new sbyte[pText.Length];

            sbyte[] plain = StringUtils.StrToSByteArray(pText);
            sbyte[] subKey = StringUtils.StrToSByteArray(pKey);

            this.SetKey(subKey);

            for (x = 0; x < plain.Length; x += 8)
            {

                sbyte[] plainArray = new sbyte[8];
                sbyte[] cipherArray = new sbyte[8];
                for (int y = 0; y < 8; y++)
                {
                    plainArray[y] = plain[x + y];
                    
                }

                Encrypt(plainArray, cipherArray);

                for (int z = 0; z < 8; z++)
                    cipherText[x + z] = cipherArray[z];


            }
            this.Clear();
            
            return StringUtils.SBytesToHex(cipherText);

        }

        /// <summary>
        /// Expects hex followed by an 8-character key; a string shorter than 8 characters makes
        /// Remove throw.
        /// </summary>
        public string Decrypt(string pText)
        {
            string key = pText.Right(8);
            string text = pText.Remove(pText.Length - 8);
            return this.Decrypt(text, key);
        }

        /// <summary>
        /// Trimming removes the padding along with any spaces the original text ended with.
        /// </summary>
        public string Decrypt(string pText, string pKey)
        {
            sbyte[] cipher = StringUtils.HexToSBytes(pText);

            byte[] plainText = new byte[cipher.Length];

            sbyte[] subKey = StringUtils.StrToSByteArray(pKey);

            this.SetKey(subKey);

            for (int x = 0; x < cipher.Length; x += 8)
            {
                sbyte[] cipherArray = new sbyte[8];
                sbyte[] plainArray;

                for (int y = 0; y < 8; y++)
                {
                    cipherArray[y] = cipher[x + y];
                }

                plainArray = new sbyte[8];
                Decrypt(cipherArray, plainArray);

                for (int z = 0; z < 8; z++)
                    plainText[x + z] = (byte)plainArray[z];
 

            }

            this.Clear();


            Encoding enc = new ASCIIEncoding();
            return enc.GetString(plainText).TrimEnd(' ');

        }   
      
      

    }
}
