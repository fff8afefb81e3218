/*
 * Implements a 16-round Feistel block cipher in class DES over a packed-bit byte layout, and
 * builds triple-DES and hex-string CBC decryption on top of it. Encrypte and Decrypte check
 * lengths and pass each 8-byte block to DesEnc or DesDec. Those derive 16 subkeys through PC1,
 * RotateLeft and PC2, then apply IP, sixteen DesCore rounds using FunctionF, a half swap and
 * InvIP. TDES.Decrypt chains single-block passes as decrypt, encrypt, decrypt. DecryptCBC parses
 * hex with ConvertString2Byte and chains the blocks. All state lives in locals and read-only
 * tables.
 */
using System;

namespace LanvoDex.Cryptography
{
    public static class RenveDexCrypto
    {
        public static class DES
        {
            #region 參數定義

            /// <summary>
            /// Each entry is a bit position in the 8-byte key. Premutation reads them in groups of
            /// seven to build eight 7-bit key bytes.
            /// </summary>
            private static readonly byte[] PC1_Table=
            {
                 8,16,24,32,40,48,56,
                17,25,33,41,49,57, 0,
                26,34,42,50,58, 1, 9,
                35,43,51,59, 2,10,18,
                14,22,30,38,46,54,62,
                21,29,37,45,53,61, 6,
                28,36,44,52,60, 5,13,
                 3,11,19,27, 4,12,20
            };
            /// <summary>
            /// Read in groups of six from the eight 7-bit bytes that PC1 and RotateLeft leave,
            /// giving the 6-bit subkey bytes.
            /// </summary>
            private static readonly byte[] PC2_Table=
            {
                 5, 1,27,12,19,15, 11,23,
                 6,17,31, 3, 9,29,  4,13,
                21,26, 2,14,22,30,  7,18,
                62,53,42,35,59,46, 54,37,
                51,58,45,34,60,38, 63,44,
                55,50,36,33,41,57, 47,52
            };
            /// <summary>
            /// A 1 means that round rotates twice, and a 0 means once. The twelve 1s make 28
            /// rotations in all, which returns each 28-bit half to its start after round 16.
            /// </summary>
            private static readonly byte[] ShiftEnsTable=
            {
                0,0,1,1,1,1,1,1,0,1,1,1,1,1,1,0
            };
            /// <summary>
            /// Eight groups of six bit positions into the 4-byte right half. Some positions appear
            /// in two groups, so 32 input bits fill 48 output bits.
            /// </summary>
            private static readonly byte[] ExtenTable=
            {
                 4, 3, 2, 1, 0,31,
                 8, 7, 6, 5, 4, 3,
                12,11,10, 9, 8, 7,
                16,15,14,13,12,11,
                20,19,18,17,16,15,
                24,23,22,21,20,19,
                28,27,26,25,24,23,
                 0,31,30,29,28,27
            };
            private static readonly byte[] PTable=
            {
                16,27,11,28,
                20,19, 6,15,
                 9,30,17, 4,
                25,22,14, 0,
                 8, 2,26,31,
                13,23, 7, 1,
                24, 3,10,21,
                 5,29,12,18
            };
            /// <summary>
            /// Each S table has 64 entries, indexed by one 6-bit value from FunctionF. FunctionF
            /// adds the outputs of S1 and S2, S3 and S4, S5 and S6, and S7 and S8 pairwise into
            /// single bytes.
            /// </summary>
            private static readonly byte[] S1Table=
            {
                224,0,64,240,208,112,16,64,32,224,240,32,176,208,128,16,
                48,160,160,96,96,192,192,176,80,144,144,80,0,48,112,128,
                64,240,16,192,224,128,128,32,208,64,96,144,32,16,176,112,
                240,80,192,176,144,48,112,224,48,160,160,0,80,96,0,208
            };
            private static readonly byte[] S2Table=
            {
                15,3,1,13,8,4,14,7,6,15,11,2,3,8,4,14,
                9,12,7,0,2,1,13,10,12,6,0,9,5,11,10,5,
                0,13,14,8,7,10,11,1,10,3,4,15,13,4,1,2,
                5,11,8,6,12,7,6,12,9,0,3,5,2,14,15,9
            };
            private static readonly byte[] S3Table=
            {
                160,208,0,112,144,0,224,144,96,48,48,64,240,96,80,160,
                16,32,208,128,192,80,112,224,176,192,64,176,32,240,128,16,
                208,16,96,160,64,208,144,0,128,96,240,144,48,128,0,112,
                176,64,16,240,32,224,192,48,80,176,160,80,224,32,112,192
            };
            private static readonly byte[] S4Table=
            {
                7,13,13,8,14,11,3,5,0,6,6,15,9,0,10,3,
                1,4,2,7,8,2,5,12,11,1,12,10,4,14,15,9,
                10,3,6,15,9,0,0,6,12,10,11,1,7,13,13,8,
                15,9,1,4,3,5,14,11,5,12,2,7,8,2,4,14
            };
            private static readonly byte[] S5Table=
            {
                32,224,192,176,64,32,16,192,112,64,160,112,176,208,96,16,
                128,80,80,0,48,240,240,160,208,48,0,144,224,128,144,96,
                64,176,32,128,16,192,176,112,160,16,208,224,112,32,128,208,
                240,96,144,240,192,0,80,144,96,160,48,64,0,80,224,48
            };
            private static readonly byte[] S6Table=
            {
                12,10,1,15,10,4,15,2,9,7,2,12,6,9,8,5,
                0,6,13,1,3,13,4,14,14,0,7,11,5,3,11,8,
                9,4,14,3,15,2,5,12,2,9,8,5,12,15,3,10,
                7,11,0,14,4,1,10,7,1,6,13,0,11,8,6,13
            };
            private static readonly byte[] S7Table=
            {
                64,208,176,0,32,176,224,112,240,64,0,144,128,16,208,160,
                48,224,192,48,144,80,112,192,80,32,160,240,96,128,16,96,
                16,96,64,176,176,208,208,128,192,16,48,64,112,160,224,112,
                160,144,240,80,96,0,128,240,0,224,80,32,144,48,32,192
            };
            private static readonly byte[] S8Table=
            {
                13,1,2,15,8,13,4,8,6,10,15,3,11,7,1,4,
                10,12,9,5,3,6,14,11,5,0,0,14,12,9,7,2,
                7,2,11,1,4,14,1,7,9,4,12,10,14,8,2,13,
                0,15,6,12,10,9,13,0,15,3,3,5,5,6,8,11
            };
            #endregion

            /// <summary>
            /// ECB-style: every 8-byte block is encrypted independently under the same key. result
            /// is allocated before the checks, so on a false return the caller still gets a
            /// zero-filled array rather than null. Example: 16 bytes of data give two loop passes,
            /// at offsets 0 and 8.
            /// </summary>
            public static bool Encrypte(byte[] data, byte[] key, out byte[] result)
            {
                result = new byte[data.Length];
                if (data.Length == 0 || data.Length % 8 != 0)
                {
                    return false;
                }
                if (key.Length != 8)
                {
                    return false;
                }
                if (data.Length == 8)
                {
                    DesEnc(data, result, key);
                }
                else
                {
                    byte[] Buffer1 = new byte[8], Buffer2 = new byte[8];
                    for (int i = 0; i < data.Length / 8; i++)
                    {
                        Array.Copy(data, i * 8, Buffer1, 0, 8);
                        DesEnc(Buffer1, Buffer2, key);
                        Array.Copy(Buffer2, 0, result,i*8 , 8);
                    }
                }
                return true;
            }
            /// <summary>
            /// Mirrors Encrypte using DesDec, with the same checks and the same zero-filled result
            /// on failure.
            /// </summary>
            public static bool Decrypte(byte[] data, byte[] key, out byte[] result)
            {
                result = new byte[data.Length];
                if (data.Length == 0 || data.Length % 8 != 0)
                {
                    return false;
                }
                if (key.Length != 8)
                {
                    return false;
                }
                if (data.Length == 8)
                {
                    DesDec(data, result, key);
                }
                else
                {
                    byte[] Buffer1 = new byte[8], Buffer2 = new byte[8];
                    for (int i = 0; i < data.Length / 8; i++)
                    {
                        Array.Copy(data, i * 8, Buffer1, 0, 8);
                        DesDec(Buffer1, Buffer2, key);
                        Array.Copy(Buffer2, 0, result,i* 8, 8);
                    }
                }
                return true;
            }
            #region 核心操作

            /// <summary>
            /// Builds the output one bit column at a time. Each IPCore call shifts every output
            /// byte left and appends one bit of its input byte, so input[0]'s bits end in the least
            /// significant position. Eight shifts push out whatever output held before.
            /// </summary>
            private static void IP(byte[] input, byte[] output)
            {
                IPCore(input[7], output);
                IPCore(input[6], output);
                IPCore(input[5], output);
                IPCore(input[4], output);
                IPCore(input[3], output);
                IPCore(input[2], output);
                IPCore(input[1], output);
                IPCore(input[0], output);
            }
            /// <summary>
            /// The even-numbered bits 0x40, 0x10, 0x04 and 0x01 go to output[0..3], the left half
            /// DesCore uses. The odd-numbered bits 0x80, 0x20, 0x08 and 0x02 go to output[4..7],
            /// the right half.
            /// </summary>
            private static void IPCore(byte input, byte[] output)
            {
                for (int i = 0; i < 8; i++)
                {
                    output[i] <<= 1;
                }
                if ((input & 0x40) > 0)
                {
                    output[0] |= 0x01;
                }
                if ((input & 0x10) > 0)
                {
                    output[1] |= 0x01;
                }
                if ((input & 0x04) > 0)
                {
                    output[2] |= 0x01;
                }
                if ((input & 0x01) > 0)
                {
                    output[3] |= 0x01;
                }
                if ((input & 0x80) > 0)
                {
                    output[4] |= 0x01;
                }
                if ((input & 0x20) > 0)
                {
                    output[5] |= 0x01;
                }
                if ((input & 0x08) > 0)
                {
                    output[6] |= 0x01;
                }
                if ((input & 0x02) > 0)
                {
                    output[7] |= 0x01;
                }
            }
            /// <summary>
            /// Feeds the round bytes in the order 4,0,5,1,6,2,7,3, so input[4] lands in each output
            /// byte's most significant bit and input[3] in its least significant bit.
            /// </summary>
            private static void InvIP(byte[] input, byte[] output)
            {
                InvIPCore(input[4], output);
                InvIPCore(input[0], output);
                InvIPCore(input[5], output);
                InvIPCore(input[1], output);
                InvIPCore(input[6], output);
                InvIPCore(input[2], output);
                InvIPCore(input[7], output);
                InvIPCore(input[3], output);
            }
            /// <summary>
            /// Appends bit i of input (0x01 for i=0, up to 0x80 for i=7) to output[i].
            /// </summary>
            private static void InvIPCore(byte input, byte[] output)
            {
                int i;
                byte bit = 0x01;
                for (i = 0; i < 8; i++)
                {
                    output[i] <<= 1;
                    if ((input & bit) > 0)
                    {
                        output[i]++;
                    }
                    bit <<= 1;
                }
            }
            private static void PC1(byte[] input, byte[] output)
            {
                int i = 0;
                for (; i < 8; i++)
                {
                    byte t = input[i];
                    t ^= (byte)(t >> 4);
                    t ^= (byte)(t >> 2);
                    t ^= (byte)(t >> 1);
                }
                // output[i] comes from PC1_Table entries 7*i to 7*i+6. Example: output[0] takes
                // entry 8 first, which is input[1] bit 0x80, and stores it at bit 0x01.
                for (i = 0; i < 8; i++)
                {
                    Premutation(7 * i, PC1_Table, ref output[i], input, 7);
                }
            }
            /// <summary>
            /// output[i] comes from PC2_Table entries 6*i to 6*i+5, so every subkey byte stays
            /// below 64.
            /// </summary>
            private static void PC2(byte[] input, byte[] output)
            {
                for (int i = 0; i < 8; i++)
                {
                    Premutation(6 * i, PC2_Table, ref output[i], input, 6);
                }
            }
            /// <summary>
            /// Entry bo selects input[bo/8], counting bits from the most significant, so bo%8 of 0
            /// means 0x80 and 7 means 0x01. The i-th selected bit is stored at 1&lt;&lt;i, and bits
            /// at or above length stay zero. Example: bo=13 reads input[1] &amp; 0x04.
            /// </summary>
            private static void Premutation(int ind, byte[] Table, ref byte output, byte[] input, int length)
            {
                output = 0;
                int i, j;
                byte bo, bi;
                byte bitvalue = 0x01;
                for (i = 0; i < length; i++)
                {
                    bo = Table[ind + i];
                    bi = 0x01;
                    for (j = 7; j > (bo % 8); j--)
                    {
                        bi <<= 1;
                    }
                    if ((input[bo / 8] & bi) > 0)
                    {
                        output = (byte)(output | bitvalue);
                    }
                    bitvalue <<= 1;
                }
            }
            /// <summary>
            /// Rotates two 28-bit registers held in the low 7 bits of bytes 0-3 and bytes 4-7, with
            /// byte 0 the most significant. After the shift, each byte picks up its neighbour's top
            /// bit, now at 0x80. Bytes 3 and 7 take from bytes 0 and 4 to close each ring. Example:
            /// input[1]=0x40 becomes 0x80, input[0] gains 1, and the mask leaves input[1] at 0.
            /// </summary>
            private static void RotateLeft(byte[] input)
            {
                int i = 0;
                for (; i < 8; i++)
                {
                    input[i] <<= 1;
                }
                if ((input[1] & 0x80) > 0)
                {
                    input[0]++;
                }
                if ((input[2] & 0x80) > 0)
                {
                    input[1]++;
                }
                if ((input[3] & 0x80) > 0)
                {
                    input[2]++;
                }
                if ((input[0] & 0x80) > 0)
                {
                    input[3]++;
                }
                if ((input[5] & 0x80) > 0)
                {
                    input[4]++;
                }
                if ((input[6] & 0x80) > 0)
                {
                    input[5]++;
                }
                if ((input[7] & 0x80) > 0)
                {
                    input[6]++;
                }
                if ((input[4] & 0x80) > 0)
                {
                    input[7]++;
                }
                // This must run after every carry test, because those tests read the 0x80 bits it
                // clears. The increments touch only bit 0, so they never disturb a later test.
                for (i = 0; i < 8; i++)
                {
                    input[i] &= 0x7f;
                }
            }
            /// <summary>
            /// tmpBuffer keeps its rotations from round to round, so they accumulate. output must
            /// hold 16 arrays of at least 8 bytes.
            /// </summary>
            private static void KS_Enc(byte[] input, byte[][] output)
            {
                byte[] tmpBuffer = new byte[8];
                PC1(input, tmpBuffer);
                for (int i = 0; i < 16; i++)
                {
                    if (ShiftEnsTable[i] > 0)
                    {
                        RotateLeft(tmpBuffer);
                    }
                    RotateLeft(tmpBuffer);
                    PC2(tmpBuffer, output[i]);
                }
            }
            /// <summary>
            /// Stores the subkeys in reverse, so DesDec can run exactly the round loop of DesEnc.
            /// </summary>
            private static void KS_Dec(byte[] input, byte[][] output)
            {
                byte[] tmpBuffer = new byte[8];
                PC1(input, tmpBuffer);
                for (int i = 0; i < 16; i++)
                {
                    if (ShiftEnsTable[i] > 0)
                    {
                        RotateLeft(tmpBuffer);
                    }
                    RotateLeft(tmpBuffer);
                    PC2(tmpBuffer, output[15 - i]);
                }
            }
            /// <summary>
            /// Works on the right half, input[4..7]. It expands it to eight 6-bit values, XORs each
            /// with a 6-bit subkey byte (keeping each S-table index within 0..63), adds S-table
            /// pairs into four bytes, then permutes those 32 bits with PTable into output[0..3].
            /// </summary>
            private static void FunctionF(byte[] input, byte[] output, byte[] SubKey)
            {
                byte[] tmpBuffer = new byte[8], Buffer1 = new byte[4], tmpInput = new byte[4];
                Array.Copy(input, 4, tmpInput, 0, 4);
                int i = 0;
                for (; i < 8; i++)
                {
                    Premutation(i * 6, ExtenTable, ref tmpBuffer[i], tmpInput, 6);
                }
                for (i = 0; i < 8; i++)
                {
                    tmpBuffer[i] ^= SubKey[i];
                }
                Buffer1[0] = (byte)(S1Table[tmpBuffer[0]] + S2Table[tmpBuffer[1]]);
                Buffer1[1] = (byte)(S3Table[tmpBuffer[2]] + S4Table[tmpBuffer[3]]);
                Buffer1[2] = (byte)(S5Table[tmpBuffer[4]] + S6Table[tmpBuffer[5]]);
                Buffer1[3] = (byte)(S7Table[tmpBuffer[6]] + S8Table[tmpBuffer[7]]);
                for (i = 0; i < 4; i++)
                {
                    Premutation(i * 8, PTable, ref output[i], Buffer1, 8);
                }
            }
            /// <summary>
            /// input and output must be different arrays, because output[0..3] is written before
            /// input[0..3] is read.
            /// </summary>
            private static void DesCore(byte[] input, byte[] output, byte[] SubKey)
            {
                byte[] Buffer1 = new byte[4];
                Array.Copy(input, 4, output, 0, 4);
                FunctionF(input, Buffer1, SubKey);
                output[4] = (byte)(Buffer1[0] ^ input[0]);
                output[5] = (byte)(Buffer1[1] ^ input[1]);
                output[6] = (byte)(Buffer1[2] ^ input[2]);
                output[7] = (byte)(Buffer1[3] ^ input[3]);
            }
            /// <summary>
            /// Saves the left half first because the second copy overwrites it. This swap cancels
            /// the half exchange built into the last DesCore round.
            /// </summary>
            private static void InvLR(byte[] input)
            {
                byte[] Buffer1 = new byte[4];
                Array.Copy(input,  Buffer1, 4);
                Array.Copy(input, 4, input, 0, 4);
                Array.Copy(Buffer1, 0, input, 4, 4);
            }
            /// <summary>
            /// Rebuilds all 16 subkeys on every call. Each loop pass runs two rounds, alternating
            /// tmpBuffer and tmpBuffer1 so DesCore never works in place, and the 16th round leaves
            /// the state back in tmpBuffer.
            /// </summary>
            private static void DesEnc(byte[] input, byte[] output, byte[] Key)
            {
                byte[] tmpBuffer, tmpBuffer1;
                byte[][] KeyBuffer = new byte[16][];
                tmpBuffer = new byte[8];
                tmpBuffer1 = new byte[8];
                for (int i = 0; i < 16; i++)
                {
                    KeyBuffer[i] = new byte[8];
                }
                KS_Enc(Key, KeyBuffer);
                IP(input, tmpBuffer);
                for (int i = 0; i < 8; i++)
                {
                    DesCore(tmpBuffer, tmpBuffer1, KeyBuffer[i * 2]);
                    DesCore(tmpBuffer1, tmpBuffer, KeyBuffer[i * 2 + 1]);
                }
                InvLR(tmpBuffer);
                InvIP(tmpBuffer, output);
            }
            /// <summary>
            /// Differs from DesEnc only in taking reversed subkeys from KS_Dec, which is all a
            /// Feistel cipher needs to undo encryption.
            /// </summary>
            private static void DesDec(byte[] input, byte[] output, byte[] Key)
            {
                byte[] tmpBuffer, tmpBuffer1;
                byte[][] KeyBuffer = new byte[16][];
                tmpBuffer = new byte[8];
                tmpBuffer1 = new byte[8];
                for (int i = 0; i < 16; i++)
                {
                    KeyBuffer[i] = new byte[8];
                }
                KS_Dec(Key, KeyBuffer);
                IP(input, tmpBuffer);
                int j;
                for (j = 0; j < 8; j++)
                {
                    DesCore(tmpBuffer, tmpBuffer1, KeyBuffer[j * 2]);
                    DesCore(tmpBuffer1, tmpBuffer, KeyBuffer[j * 2 + 1]);
                }
                InvLR(tmpBuffer);
                InvIP(tmpBuffer, output);
            }
            #endregion

            /// <summary>
            /// Skips every character that is not a hex digit. Example: "0A-1b" keeps "0A1b" and
            /// gives 0x0A, 0x1B, returning 2. With no digits or an odd count it returns 0, yet
            /// output is still allocated with i/2 zero bytes, so "ABC" gives one zero byte.
            /// </summary>
            public static int ConvertString2Byte(string input, out byte[] output)
            {
                int outputLen, j, i;
                char[] c = input.ToCharArray();
                char[] cStr = new char[input.Length];
                j = 0;
                i = 0;
                for (; j < input.Length; j++)
                {
                    if (c[j] >= '0' && c[j] <= '9')
                    {
                        cStr[i++] = c[j];
                    }
                    else if (c[j] >= 'A' && c[j] <= 'F')
                    {
                        cStr[i++] = c[j];
                    }
                    else if (c[j] >= 'a' && c[j] <= 'f')
                    {
                        cStr[i++] = c[j];
                    }
                }
                outputLen = i / 2;
                output = new byte[outputLen];
                if (i == 0 || i % 2 != 0)
                {
                    return 0;
                }
                j = 0;
                for (; j < i; j += 2)
                {
                    // Each pair is two filtered hex digits, so the parse always succeeds.
                    byte.TryParse(cStr[j].ToString() + cStr[j + 1].ToString(), System.Globalization.NumberStyles.HexNumber, null, out output[j / 2]);
                }
                return outputLen;
            }
        }
        public static class TDES
        {
            /// <summary>
            /// An 8-byte key sets Key1, Key2 and Key3 equal, so the middle encrypt cancels the
            /// first decrypt and the result is single decryption under that key. A 16-byte key
            /// reuses its first 8 bytes as Key3.
            /// </summary>
            public static bool Decrypt(byte[] data, byte[] key, out byte[] result)
            {
                result = new byte[data.Length];
                if (data.Length == 0 || data.Length % 8 != 0)
                {
                    return false;
                }
                if (key.Length != 8 && key.Length != 16 && key.Length != 24)
                {
                    return false;
                }
                byte[] Key1 = new byte[8];
                byte[] Key2 = new byte[8];
                byte[] Key3 = new byte[8];
            
                Array.Copy(key, Key1, 8);
                
                if (key.Length == 8)
                {
                    Array.Copy(key, Key2, 8);
                }
                else
                {
                    Array.Copy(key, 8, Key2, 0, 8);
                }
                if (key.Length == 24)
                {
                    Array.Copy(key, 16, Key3, 0, 8);
                }
                else
                {
                    Array.Copy(key, Key3, 8);
                }
                // The lengths checked above and the 8-byte key parts mean none of these calls can
                // return false.
                byte[] s1;
                DES.Decrypte(data, Key3, out s1);
                byte[] s2;
                DES.Encrypte(s1, Key2, out s2);
                DES.Decrypte(s2, Key1, out result);
                return true;
            }
            /// <summary>
            /// Decrypts hex ciphertext in CBC mode with a zero starting block. It returns "" when
            /// the data is not a non-empty multiple of 8 bytes, when the key is not 8, 16 or 24
            /// bytes, or when any decrypted byte before a zero lies outside 32..125.
            /// </summary>
            public static string DecryptCBC(string data, string key)
            {
                byte[] Data;
                byte[] Key;
                byte[] PrevBlock;
                byte[] CipherBlock;
                byte[] DataBuffer;
                int i, j, tmp;
                string t = "";
                i = DES.ConvertString2Byte(data, out Data);
                tmp = i / 8;
                if (i == 0 || i % 8 != 0)
                {
                    return t;
                }
                i = DES.ConvertString2Byte(key, out Key);
                switch (i)
                {
                    case 8:
                    case 16:
                    case 24:
                        CipherBlock = new byte[8];  
                        PrevBlock = new byte[8];
                        for (i = 0; i < 8; i++)
                        {
                            PrevBlock[i] = 0x00;
                        }
                        for (i = 0; i < tmp; i++)
                        {
                            Array.Copy(Data, i * 8, CipherBlock, 0, 8);
                            if (!Decrypt(CipherBlock, Key, out DataBuffer))
                            {
                                return t;
                            }
                            for (j = 0; j < 8; j++)
                            {
                                DataBuffer[j] ^= PrevBlock[j];
                            }
                            // A zero byte ends only this block's text; the next block is still
                            // processed. Example: decrypted bytes 4F 4B 00 add "OK".
                            foreach (var d in DataBuffer)
                            {
                                var a = Convert.ToInt32(d);
                                if (a == 0)
                                {
                                    break;
                                }
                                else if (a < 32 || a > 125)
                                {
                                    return "";
                                }
                                t += Convert.ToChar(d);
                            }
                            // The ciphertext block, not the plaintext, becomes the XOR input for
                            // the next block.
                            Array.Copy(CipherBlock, PrevBlock, 8);
                        }
                        return t;
                    default:
                        return t;
                }
                
            }
        }
    }
}
