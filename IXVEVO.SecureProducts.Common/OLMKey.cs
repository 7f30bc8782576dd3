/*
 * Encodes, decodes and checks the 22-character OLM licence, activation and registration keys, each
 * holding a 13-byte block. Reading a key runs a fixed pipeline: UnPackKey turns text into bytes,
 * Decrypt undoes a chained XOR with a seed per key kind, fields are sliced out, and the low byte
 * of CalculateCRC over the block, with its checksum byte zeroed, must equal the stored checksum.
 * RegistrationKey's getter runs the same steps in reverse through Encrypt and PackKey.
 * OLMCheckActivationKey matches a licence against an activation and turns its timeout into a date;
 * OLMGenerateRegistrationKey builds a registration key from a licence.
 */
namespace IXVEVO.SecureProducts.Common
{
    using System;

    /// <summary>
    /// Methods for manipulating OLM Keys. 
    /// </summary>
    public static class OLMKey
    {
        // bit mask constants
        private const long OLM_MAX_RELATIVE_DATE = 4095;
        private const long OLM_MIN_RELATIVE_DATE = 1;
        /// <summary>
        /// Added to the year field of an absolute timeout in OLMCheckActivationKey, so a field
        /// value of 10 means 2008.
        /// </summary>
        private const long OLM_BASE_YEAR = 1998;
        private const long OLM_MAX_YEAR = 2125;
        private const long OLM_MIN_YEAR = 1998;
        /// <summary>
        /// Used to pull the month out of bits 12 to 15 of an absolute timeout; the day is read from
        /// bit 7 with a literal shift of the same value as OLM_DAY_SHIFT.
        /// </summary>
        private const int OLM_MONTH_SHIFT = 12;
        private const int OLM_DAY_SHIFT = 7;
        private const int OLM_YEAR_SHIFT = 0;
        private const long OLM_MAX_FAMILY = 255;
        private const long OLM_MIN_FAMILY = 1;
        private const long OLM_MAX_MAJOR_VER = 15;
        private const long OLM_MIN_MAJOR_VER = 0;
        private const long OLM_MAX_MINOR_VER = 15;
        private const long OLM_MIN_MINOR_VER = 0;
        /// <summary>
        /// Equal to 2^20 - 1, the largest value that fits the 20 bits an order id occupies in every
        /// key block.
        /// </summary>
        private const long OLM_MAX_ORDER_ID = 1048575;
        private const long OLM_MIN_ORDER_ID = 0;

        /// <summary>
        /// Each key kind is encrypted with its own seed, so reading one kind of key as another
        /// gives a different block, which is rejected unless its checksum byte happens to match.
        /// </summary>
        private const byte LICENCE_SEED = 85;
        private const byte ACTIVATION_SEED = 170;
        private const byte REGISTRATION_SEED = 165;

        /// <summary>
        /// XORed into the shifted register in CalculateCRC whenever the register's low bit differs
        /// from the data bit being fed in.
        /// </summary>
        private const ushort CRCMASK = 40961;

        /// <summary>
        /// Timeout words: the low 12 bits hold a day count, a top nibble equal to
        /// OLM_RELATIVE_TIMEOUT's marks a relative timeout, and the all-ones word means no expiry.
        /// </summary>
        public const ushort OLM_TIMEOUT_MASK = 4095;
        public const ushort OLM_RELATIVE_TIMEOUT = 53248;
        public const ushort OLM_ACTIVATE_TIMEOUT = 57344;
        public const ushort OLM_NOEXPIRE = 65535;

        /// <summary>
        /// Twenty key characters of 5 bits each give these 100 bits; a 13-byte block has 104, so
        /// the top 4 bits of byte 12 are never carried in the text.
        /// </summary>
        private const int LICENCEKEYLENGTHBITS = 100;
        /// <summary>
        /// The 20 symbols plus the two dashes of KeyFormat.
        /// </summary>
        private const int LICENCE_KEY_LENGTH = 22;
        /// <summary>
        /// Thirty-two symbols, so each one carries exactly 5 bits; its position in this string is
        /// the 5-bit value.
        /// </summary>
        private const string KeyChars = "0123456789ABCDEFGHJKMNPQRSTUVWXY";
        /// <summary>
        /// Each '*' takes the next symbol from PackKey; any other character is copied as is.
        /// </summary>
        private const string KeyFormat = "*****-**********-*****";
        private const string LICENCEREGISTRATIONKEYSDONTMATCH = "The Licence and Registration Keys don't match";
        private const string LICENCEACTIVATIONKEYSDONTMATCH = "The Licence and Activation Keys don't match";
        private const string INVALIDVERSIONNUMBER = "Invalid version number";
        private const string INVALIDREVISIONNUMBER = "Invalid revision number";
        private const string INVALIDORDERID = "Invalid OrderID";
        private const string INVALIDCHECKSUM = "Invalid Checksum";
        private const string INVALIDFEATUREBITS = "Invalid feature bits";

        /// <summary>
        /// Calculates the CRC.
        /// </summary>
        /// <param name="KeyBlock">The key block.</param>
        /// <returns>The calculated CRC.</returns>
        private static ushort CalculateCRC(byte[] KeyBlock)
        {
            // The register starts at 0 and takes each byte least significant bit first; callers
            // keep only the low 8 bits of the result as the checksum.
            ushort CRC = 0;
            foreach (byte KeyByte in KeyBlock)
            {
                byte v = KeyByte;
                for (int J = 0; J < 8; J++)
                {
                    if (((CRC ^ v) & 1) == 1)
                    {
                        CRC = (ushort)((CRC >> 1) ^ OLMKey.CRCMASK);
                    }
                    else
                    {
                        CRC = (ushort)(CRC >> 1);
                    }

                    v = (byte)(v >> 1);
                }
            }

            return CRC;
        }

        /// <summary>
        /// Decrypts the specified data.
        /// </summary>
        /// <param name="KeyBlock">The key block.</param>
        /// <param name="Seed">The seed.</param>
        private static void Decrypt(ref byte[] KeyBlock, byte Seed)
        {
            // Inverse of Encrypt, in place: each plain byte is the cipher byte XORed with the
            // previous plain byte (the seed for the first), so plain 3 then 5 encrypted to c and 6
            // decrypts back to 3, then 6 ^ 3 = 5.
            byte TempSeed = Seed;
            for (int Count = 0; Count < KeyBlock.Length; Count++)
            {
                KeyBlock[Count] = (byte)(KeyBlock[Count] ^ TempSeed);
                TempSeed = KeyBlock[Count];
            }
        }

        /// <summary>
        /// Encrypts the specified data.
        /// </summary>
        /// <param name="KeyBlock">The key block.</param>
        /// <param name="Seed">The seed.</param>
        private static void Encrypt(ref byte[] KeyBlock, byte Seed)
        {
            // Each cipher byte is the plain byte XORed with the previous plain byte, the first
            // with the seed; Temp keeps the plain value because the array is overwritten in place.
            byte TempSeed = Seed;
            for (int Count = 0; Count < KeyBlock.Length; Count++)
            {
                byte Temp = KeyBlock[Count];
                KeyBlock[Count] = (byte)(KeyBlock[Count] ^ TempSeed);
                TempSeed = Temp;
            }
        }

        /// <summary>
        /// Packs the key.
        /// </summary>
        /// <param name="KeyBlock">The key block.</param>
        /// <returns>The formatted key text.</returns>
        private static string PackKey(byte[] KeyBlock)
        {
            string Key = "";
            // Only the first 20 entries are filled, one per '*' in KeyFormat; each ends up between
            // 0 and 31.
            byte[] SourceData = new byte[23];
            // Bits are spread across characters: bit b goes to character b % 20 at bit position b
            // / 20, so character 0 holds bits 0, 20, 40, 60 and 80, and bit 25 lands in character
            // 5 as bit 1.
            int Step = 20;

            for (int BitCount = 0; BitCount < LICENCEKEYLENGTHBITS; BitCount++)
            {
                // Reads block bits least significant first within each byte; bit 99 is the highest
                // read, so KeyBlock must have at least 13 bytes.
                int BitVal = (KeyBlock[BitCount >> 3] >> (BitCount & 7)) & 1;
                SourceData[BitCount % Step] |= (byte)(BitVal << (BitCount / Step));
            }

            int Current = 0;
            foreach (char c in KeyFormat)
            {
                if (c == '*')
                {
                    Key += KeyChars[SourceData[Current++]];
                }
                else
                {
                    Key += c;
                }
            }

            return Key;
        }

        /// <summary>
        /// Unpacks the key.
        /// </summary>
        /// <param name="Key">The key.</param>
        /// <returns>The key block.</returns>
        private static byte[] UnPackKey(string Key)
        {
            System.Text.StringBuilder CleanKey = new System.Text.StringBuilder(LICENCE_KEY_LENGTH);
            foreach (char c in Key)
            {
                // Characters not in KeyChars, such as dashes, spaces and lowercase letters, are
                // skipped, since IndexOf compares exactly.
                int Index = KeyChars.IndexOf(c);
                if (Index >= 0)
                {
                    // Stores the 5-bit value itself as a char, not a printable character; the
                    // builder is read back as numbers below.
                    CleanKey.Append((char)Index);
                }
            }

            byte[] Data = new byte[13];
            int Step = 20;
            // Reverses the spreading in PackKey; only the first 20 kept symbols are read, further
            // ones are ignored, and fewer than 20 makes the indexer throw.
            for (int Count = 0; Count < LICENCEKEYLENGTHBITS; Count++)
            {
                byte BitValue = (byte)((CleanKey[Count % Step] >> (Count / Step)) & 1);
                // Bits 96 to 99 fill only the low nibble of byte 12, so its high nibble always
                // comes back as zero.
                Data[Count >> 3] |= (byte)(BitValue << (Count & 7));
            }

            return Data;
        }

        /// <summary>
        /// Contains the activation key data.
        /// </summary>
        public class ActivationKey
        {
            /// <summary>
            /// Block layout: byte 0 product, byte 1 major (low nibble) and minor (high nibble),
            /// bytes 2 to 5 unique id, byte 6 checksum, bytes 7 and 8 timeout, bytes 10, 11 and the
            /// low nibble of 12 the order id; byte 9 is only covered by the checksum.
            /// </summary>
            private byte _ProductID;
            private byte _MajorVersion;
            private byte _MinorVersion;
            private ushort _TimeoutDate;
            private uint _OrderID;
            private uint _UniqueID;
            private byte _CheckSum;

            /// <summary>
            /// Gets or sets the product ID (a value indicating which product the keys
            /// are for).
            /// </summary>
            public byte ProductID
            {
                get { return this._ProductID; }
                set { this._ProductID = value; }
            }

            /// <summary>
            /// Gets or sets the version number.
            /// </summary>
            public byte MajorVersion
            {
                get { return this._MajorVersion; }
                set
                {
                    if (value > OLMKey.OLM_MAX_MAJOR_VER)
                    {
                        throw new ArgumentOutOfRangeException("MajorVersion", value, INVALIDVERSIONNUMBER);
                    }

                    this._MajorVersion = value;
                }
            }

            /// <summary>
            /// Gets or sets the revision number.
            /// </summary>
            public byte MinorVersion
            {
                get { return this._MinorVersion; }
                set
                {
                    if (value > OLMKey.OLM_MAX_MINOR_VER)
                    {
                        throw new ArgumentOutOfRangeException("MinorVersion", value, INVALIDREVISIONNUMBER);
                    }

                    this._MinorVersion = value;
                }
            }

            /// <summary>
            /// Gets or sets the unique id.
            /// </summary>
            public uint UniqueID
            {
                get { return this._UniqueID; }
                set { this._UniqueID = value; }
            }

            /// <summary>
            /// Gets or sets the timeout date.
            /// </summary>
            public ushort TimeoutDate
            {
                get { return this._TimeoutDate; }
                set { this._TimeoutDate = value; }
            }

            /// <summary>
            /// Gets or sets the order ID.
            /// </summary>
            public uint OrderID
            {
                get { return this._OrderID; }
                set
                {
                    if (value > OLMKey.OLM_MAX_ORDER_ID)
                    {
                        throw new ArgumentOutOfRangeException("OrderID", value, INVALIDORDERID);
                    }
                    this._OrderID = value;
                }
            }

            /// <summary>
            /// Gets the checksum.
            /// </summary>
            public ushort CheckSum
            {
                // Only the low 8 bits of the CRC are kept, and this class sets the value only
                // through Key.
                get { return this._CheckSum; }
            }

            /// <summary>
            /// Sets the key.
            /// </summary>
            public string Key
            {
                set
                {
                    // Fields are assigned straight to the backing fields, skipping the range
                    // checks; the nibble and 20-bit masks keep them within those ranges anyway.
                    byte[] KeyBlock = OLMKey.UnPackKey(value);
                    Decrypt(ref KeyBlock, ACTIVATION_SEED);

                    // what data do we have?
                    _ProductID = KeyBlock[0];
                    _MajorVersion = (byte)(KeyBlock[1] & 0x0F);
                    _MinorVersion = (byte)((KeyBlock[1] >> 4) & 0x0F);
                    _UniqueID = (uint)(KeyBlock[2]
                        | (KeyBlock[3] << 8)
                        | (KeyBlock[4] << 16)
                        | (KeyBlock[5] << 24));

                    _CheckSum = KeyBlock[6];
                    _TimeoutDate = (ushort)(KeyBlock[7]
                        | (KeyBlock[8] << 8));
                    // Order id is little endian over 20 bits: 0x34, 0x12 and a low nibble of 0x5
                    // give 0x51234.
                    _OrderID = (uint)KeyBlock[10]
                        | (uint)(KeyBlock[11] << 8)
                        | ((uint)(KeyBlock[12] & 0x0F) << 16);

                    // reset check-sum spot to check CRC.
                    KeyBlock[6] = 0;
                    // After Decrypt the high nibble of byte 12 holds bits of byte 11, because the
                    // packed text carries only its low nibble; clearing it restores the block that
                    // was checksummed.
                    KeyBlock[12] &= 0x0F;

                    // CheckSum check
                    if (_CheckSum != (byte)CalculateCRC(KeyBlock))
                    {
                        // Thrown after every field has already been overwritten, so a failed
                        // assignment leaves the object holding the bad key's values.
                        throw new ArgumentException(INVALIDCHECKSUM);
                    }
                }
            }
        }

        /// <summary>
        /// Contains the licence key information.
        /// </summary>
        public class LicenceKey
        {
            /// <summary>
            /// Block layout: feature bits in bytes 0, 1 and the low nibble of 2; licence count in
            /// the high nibble of 2, byte 3, the high nibble of 11 and the low nibble of 12;
            /// timeout in 4 and 5; product in 6; major in the low nibble of 7; order id in the high
            /// nibble of 7 and bytes 8 and 9; checksum in 10; minor in the low nibble of 11.
            /// </summary>
            private byte _ProductID;
            private byte _MajorVersion;
            private byte _MinorVersion;
            private UInt32 _FeatureBits;
            private UInt32 _LicenceCount;
            private ushort _TimeoutDate;
            private UInt32 _OrderID;
            private byte _CheckSum;

            /// <summary>
            /// Gets or sets the feature bits.
            /// </summary>
            public UInt32 FeatureBits
            {
                get { return this._FeatureBits; }
                set
                {
                    // Feature bits occupy 20 bits of the block, so anything above 0xFFFFF could
                    // not be stored.
                    if (value > 0xFFFFF)
                    {
                        throw new ArgumentOutOfRangeException("FeatureBits", value, INVALIDFEATUREBITS);
                    }

                    this._FeatureBits = value;
                }
            }

            /// <summary>
            /// Gets or sets the licence count.
            /// </summary>
            public UInt32 LicenceCount
            {
                get { return this._LicenceCount; }
                set
                {
                    if (value > 0xFFFFF)
                    {
                        // Same 20-bit limit as FeatureBits, and the same message text.
                        throw new ArgumentOutOfRangeException("LicenceCount", value, INVALIDFEATUREBITS);
                    }

                    this._LicenceCount = value;
                }
            }

            /// <summary>
            /// Gets or sets the timeout date.
            /// </summary>
            public ushort TimeoutDate
            {
                get { return this._TimeoutDate; }
                set { this._TimeoutDate = value; }
            }

            /// <summary>
            /// Gets or sets the product ID (a value indicating which product the keys
            /// are for).
            /// </summary>
            public byte ProductID
            {
                get { return this._ProductID; }
                set { this._ProductID = value; }
            }

            /// <summary>
            /// Gets or sets the version number.
            /// </summary>
            public byte MajorVersion
            {
                get { return this._MajorVersion; }
                set
                {
                    if (value > OLMKey.OLM_MAX_MAJOR_VER)
                    {
                        throw new ArgumentOutOfRangeException("MajorVersion", value, INVALIDVERSIONNUMBER);
                    }

                    this._MajorVersion = value;
                }
            }

            /// <summary>
            /// Gets or sets the order ID.
            /// </summary>
            public UInt32 OrderID
            {
                get { return this._OrderID; }
                set
                {
                    if (value > OLMKey.OLM_MAX_ORDER_ID)
                    {
                        throw new ArgumentOutOfRangeException("OrderID", value, INVALIDORDERID);
                    }

                    this._OrderID = value;
                }
            }

            /// <summary>
            /// Gets the check sum.
            /// </summary>
            public ushort CheckSum
            {
                get { return this._CheckSum; }
            }

            /// <summary>
            /// Gets or sets the revision number.
            /// </summary>
            public byte MinorVersion
            {
                get { return this._MinorVersion; }
                set
                {
                    if (value > OLMKey.OLM_MAX_MINOR_VER)
                    {
                        throw new ArgumentOutOfRangeException("MinorVersion", value, INVALIDREVISIONNUMBER);
                    }

                    this._MinorVersion = value;
                }
            }

            /// <summary>
            /// Sets the key.
            /// </summary>
            public string Key
            {
                set
                {
                    byte[] KeyBlock = OLMKey.UnPackKey(value);
                    Decrypt(ref KeyBlock, LICENCE_SEED);

                    // what data do we have?
                    this._FeatureBits = (uint)(KeyBlock[0]
                        | (KeyBlock[1] << 8)
                        | ((KeyBlock[2] << 16) & 0xF0000));
                    // Four pieces of 4, 8, 4 and 4 bits: a high nibble 0x3 in byte 2, byte 3 of
                    // 0x21, a high nibble 0x4 in byte 11 and a low nibble 0x5 in byte 12 give
                    // 0x54213.
                    this._LicenceCount = (uint)(((KeyBlock[2] >> 4) & 0x0F)
                        | (KeyBlock[3] << 4)
                        | ((KeyBlock[11] << 8) & 0xF000)
                        | ((KeyBlock[12] << 16) & 0xF0000));
                    this._TimeoutDate = (ushort)(KeyBlock[4]
                        | (KeyBlock[5] << 8));
                    this._ProductID = KeyBlock[6];
                    this._MajorVersion = (byte)(KeyBlock[7] & 0x0F);
                    // The high nibble of byte 7 gives bits 0 to 3, byte 8 bits 4 to 11 and byte 9
                    // bits 12 to 19.
                    this._OrderID = (uint)((KeyBlock[7] >> 4) & 0x0F)
                        | (uint)(KeyBlock[8] << 4)
                        | ((uint)(KeyBlock[9]) << 12);
                    this._CheckSum = KeyBlock[10];
                    this._MinorVersion = (byte)(KeyBlock[11] & 0x0F);

                    // reset check-sum spot to check CRC.
                    KeyBlock[10] = 0;
                    // Byte 12's high nibble is not part of the packed text and is garbage after
                    // Decrypt, so it is cleared before the CRC is compared.
                    KeyBlock[12] &= 0x0F;

                    // CheckSum check
                    if (this._CheckSum != (byte)CalculateCRC(KeyBlock))
                    {
                        throw new ArgumentException(INVALIDCHECKSUM);
                    }
                }
            }
        }

        /// <summary>
        /// Contains the registration key information.
        /// </summary>
        public class RegistrationKey
        {
            private byte _ProductID;
            private byte _MajorVersion;
            private byte _MinorVersion;
            private uint _OrderID;
            private uint _UniqueID;
            private byte _CheckSum;

            /// <summary>
            /// Gets or sets the product ID (a value indicating which product the keys
            /// are for).
            /// </summary>
            public byte ProductID
            {
                get { return this._ProductID; }
                set { this._ProductID = value; }
            }

            /// <summary>
            /// Gets or sets the version number.
            /// </summary>
            public byte MajorVersion
            {
                get { return this._MajorVersion; }
                set
                {
                    if (value > OLMKey.OLM_MAX_MAJOR_VER)
                    {
                        throw new ArgumentOutOfRangeException("MajorVersion", value, INVALIDVERSIONNUMBER);
                    }

                    this._MajorVersion = value;
                }
            }

            /// <summary>
            /// Gets or sets the revision number.
            /// </summary>
            public byte MinorVersion
            {
                get { return this._MinorVersion; }
                set
                {
                    if (value > OLMKey.OLM_MAX_MINOR_VER)
                    {
                        throw new ArgumentOutOfRangeException("MinorVersion", value, INVALIDREVISIONNUMBER);
                    }

                    this._MinorVersion = value;
                }
            }

            /// <summary>
            /// Gets or sets the unique id.
            /// </summary>
            public uint UniqueID
            {
                get { return this._UniqueID; }
                set { this._UniqueID = value; }
            }

            /// <summary>
            /// Gets or sets the order ID.
            /// </summary>
            public uint OrderID
            {
                get { return this._OrderID; }
                set
                {
                    if (value > OLMKey.OLM_MAX_ORDER_ID)
                    {
                        throw new ArgumentOutOfRangeException("OrderID", value, INVALIDORDERID);
                    }
                    this._OrderID = value;
                }
            }

            /// <summary>
            /// Gets the checksum.
            /// </summary>
            public ushort CheckSum
            {
                get { return this._CheckSum; }
            }

            /// <summary>
            /// Gets or sets the key.
            /// </summary>
            public string Key
            {
                // Besides returning the text, the getter stores the fresh checksum in _CheckSum.
                get
                {
                    byte[] KeyBlock = new byte[13];

                    KeyBlock[0] = (byte)(this._ProductID & 0xFF);
                    // Same layout as ActivationKey but with no timeout, so bytes 7 to 9 stay zero.
                    KeyBlock[1] = (byte)(((this._MinorVersion << 4) & 0xF0) | (this._MajorVersion & 0x0F));
                    KeyBlock[2] = (byte)(this._UniqueID & 0xFF);
                    KeyBlock[3] = (byte)((this._UniqueID >> 8) & 0xFF);
                    KeyBlock[4] = (byte)((this._UniqueID >> 16) & 0xFF);
                    KeyBlock[5] = (byte)((this._UniqueID >> 24) & 0xFF);
                    KeyBlock[6] = 0;
                    KeyBlock[7] = 0;
                    KeyBlock[8] = 0;
                    KeyBlock[9] = 0;
                    KeyBlock[10] = (byte)(this._OrderID & 0xFF);
                    KeyBlock[11] = (byte)((this._OrderID >> 8) & 0xFF);
                    // Only the low nibble is written, so the 100 packed bits cover every bit that
                    // carries data before encryption.
                    KeyBlock[12] = (byte)((this._OrderID >> 16) & 0x0F);

                    // The CRC is taken with byte 6 still zero, matching the setter, which zeroes
                    // byte 6 before checking.
                    this._CheckSum = (byte)CalculateCRC(KeyBlock);
                    KeyBlock[6] = this._CheckSum;
                    // After encryption byte 12 may gain a high nibble from byte 11; PackKey drops
                    // it, and the setter masks it away after decrypting.
                    Encrypt(ref KeyBlock, REGISTRATION_SEED);
                    return PackKey(KeyBlock);
                }

                set
                {
                    byte[] KeyBlock = OLMKey.UnPackKey(value);
                    Decrypt(ref KeyBlock, REGISTRATION_SEED);

                    // what data do we have?
                    _ProductID = KeyBlock[0];
                    _MajorVersion = (byte)(KeyBlock[1] & 0x0F);
                    _MinorVersion = (byte)((KeyBlock[1] >> 4) & 0x0F);
                    _UniqueID = (uint)(KeyBlock[2]
                        | (KeyBlock[3] << 8)
                        | (KeyBlock[4] << 16)
                        | (KeyBlock[5] << 24));
                    _CheckSum = KeyBlock[6];
                    _OrderID = (uint)KeyBlock[10]
                        | (uint)(KeyBlock[11] << 8)
                        | ((uint)(KeyBlock[12] & 0x0F) << 16);

                    // reset check-sum spot to check CRC.
                    KeyBlock[6] = 0;
                    // Clears the high nibble that decryption brings in from byte 11, so a key made
                    // by the getter checks out when assigned back.
                    KeyBlock[12] &= 0x0F;

                    // CheckSum check
                    if (_CheckSum != (byte)CalculateCRC(KeyBlock))
                    {
                        throw new ArgumentException(INVALIDCHECKSUM);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the activation key.
        /// </summary>
        /// <param name="LicenceKey">The licence key.</param>
        /// <param name="ActivationKey">The activation key.</param>
        /// <param name="UniqueID">The unique ID.</param>
        /// <returns>The expiry date, or null if the activation does not expire.</returns>
        public static DateTime? OLMCheckActivationKey
        (
            string LicenceKey,
            string ActivationKey,
            uint UniqueID
        )
        {
            DateTime? TempDate;

            TempDate = null;
            ActivationKey Activation = new ActivationKey();
            LicenceKey Licence = new LicenceKey();

            // Both setters throw ArgumentException on a checksum mismatch before any fields are
            // compared.
            Licence.Key = LicenceKey;
            Activation.Key = ActivationKey;

            // An activation unique id of 0 is accepted for any machine; any other value must equal
            // the UniqueID passed in.
            if
            (
                (Licence.ProductID != Activation.ProductID) ||
                (Licence.MajorVersion != Activation.MajorVersion) ||
                (Licence.MinorVersion != Activation.MinorVersion) ||
                (Licence.OrderID != Activation.OrderID) ||
                ((Activation.UniqueID != 0) && (Activation.UniqueID != UniqueID))
            )
            {
                throw new ArgumentException(LICENCEACTIVATIONKEYSDONTMATCH);
            }

            // Only the exact all-ones word means no expiry.
            if (Activation.TimeoutDate == OLM_NOEXPIRE)
            {
                TempDate = null;
            }
            else if ((Activation.TimeoutDate & ~OLM_TIMEOUT_MASK) == OLM_RELATIVE_TIMEOUT)
            {
                TempDate = DateTime.UtcNow + TimeSpan.FromDays(Activation.TimeoutDate & OLM_TIMEOUT_MASK);
            }
            else
            {
                // Other words are read as an absolute UTC date: 12554 gives year 10 + 1998 = 2008,
                // month 12554 >> 12 = 3 and day (12554 >> 7) & 31 = 2; a month outside 1 to 12 or
                // an impossible day makes the DateTime constructor throw.
                TempDate = new DateTime((int)((Activation.TimeoutDate & 0x00FF) + OLM_BASE_YEAR),
                        (int)((Activation.TimeoutDate >> OLM_MONTH_SHIFT) & 0x000F),
                        (int)((Activation.TimeoutDate >> 7) & 0x001F), 0, 0, 0, DateTimeKind.Utc);
            }

            return TempDate;
        }

        /// <summary>
        /// Generates the registration key.
        /// </summary>
        /// <param name="LicenceKey">The licence key.</param>
        /// <param name="UniqueID">The unique ID.</param>
        /// <returns>a registration key</returns>
        public static string OLMGenerateRegistrationKey(string LicenceKey, uint UniqueID)
        {
            LicenceKey Licence = new LicenceKey();
            RegistrationKey TempKey = new RegistrationKey();

            // The licence's checksum is verified here, and a bad licence throws before any
            // registration fields are set.
            Licence.Key = LicenceKey;
            TempKey.ProductID = Licence.ProductID;
            // These values come from nibble and 20-bit fields, so the range checks in the setters
            // cannot fire.
            TempKey.MinorVersion = Licence.MinorVersion;
            TempKey.MajorVersion = Licence.MajorVersion;
            TempKey.OrderID = Licence.OrderID;
            // The unique id is used as given, with all 32 bits stored in bytes 2 to 5 of the new
            // block.
            TempKey.UniqueID = UniqueID;

            return TempKey.Key;
        }
    }
}
