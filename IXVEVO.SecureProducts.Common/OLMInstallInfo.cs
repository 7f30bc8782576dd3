namespace IXVEVO.SecureProducts.Common
{
    using System;

    /// <summary>
    /// Handles the install date for OLM installs.
    /// </summary>
    public class OLMInstallInfo
    {
        /// <summary>
        /// Stays false, with the date at tick zero, until Data receives an 18-byte block whose
        /// checksum matches.
        /// </summary>
        private bool _isValid = false;
        private DateTime _installDate = new DateTime(0, DateTimeKind.Utc);

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <value>The data.</value>
        public byte[] Data
        {
            set
            {
                ushort crc;
                ushort calculatedCRC;

                // Check if this is the right length and format
                _isValid = false;
                // Reset first, so a rejected block also clears any earlier valid result. Null or
                // any length but 18 ends here.
                _installDate = new DateTime(0, DateTimeKind.Utc);
                if (value != null && value.Length == 18)
                {
                    // Bytes 16-17 hold the CRC, low byte first. They are zeroed in the caller's
                    // own array, because the writer computed the CRC with them zero.
                    crc = (ushort)((value[17] << 8) | value[16]);
                    value[16] = 0;
                    value[17] = 0;
                    calculatedCRC = CalculateCRC(value);
                    if (calculatedCRC == crc)
                    {
                        // Each field is two bytes, low byte first: year 0-1, month 2-3, day 6-7,
                        // hour 8-9, minute 10-11, second 12-13, millisecond 14-15. Bytes 4-5 are
                        // covered by the CRC but never read. An out-of-range field makes the
                        // constructor throw, leaving IsValid false.
                        _installDate = new DateTime((int)((value[1] << 8) | value[0]),
                                                    (int)((value[3] << 8) | value[2]),
                                                    (int)((value[7] << 8) | value[6]),
                                                    (int)((value[9] << 8) | value[8]),
                                                    (int)((value[11] << 8) | value[10]),
                                                    (int)((value[13] << 8) | value[12]),
                                                    (int)((value[15] << 8) | value[14]), DateTimeKind.Utc);
                        _isValid = true;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the install date of the file.
        /// </summary>
        /// <value>The install date.</value>
        public DateTime InstallDate
        {
            get { return _installDate; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public bool IsValid
        {
            get { return _isValid; }
        }

        /// <summary>
        /// Creates a new installation data file,
        /// </summary>
        /// <param name="date">The date to use.</param>
        /// <returns>An array containing the installation data.</returns>
        public static byte[] NewInstallData(DateTime date)
        {
            // Year 2000 (0x07D0) is stored as 0xD0, 0x07.
            byte[] newData = new byte[18];
            newData[0] = (byte)(date.Year & 0xFF);
            newData[1] = (byte)((date.Year >> 8) & 0xFF);
            newData[2] = (byte)((byte)date.Month & 0xFF);
            newData[3] = (byte)(((byte)date.Month >> 8) & 0xFF);
            newData[4] = (byte)((int)date.DayOfWeek & 0xFF);
            newData[5] = (byte)(((int)date.DayOfWeek >> 8) & 0xFF);
            newData[6] = (byte)(date.Day & 0xFF);
            newData[7] = (byte)((byte)(date.Day >> 8) & 0xFF);
            newData[8] = (byte)(date.Hour & 0xFF);
            newData[9] = (byte)((date.Hour >> 8) & 0xFF);
            newData[10] = (byte)(date.Minute & 0xFF);
            newData[11] = (byte)((date.Minute >> 8) & 0xFF);
            newData[12] = (byte)(date.Second & 0xFF);
            newData[13] = (byte)((date.Second >> 8) & 0xFF);
            newData[14] = (byte)(date.Millisecond & 0xFF);
            newData[15] = (byte)((date.Millisecond >> 8) & 0xFF);
            // Zeroed before the CRC is taken, so the reader, which also zeroes them, computes the
            // same value.
            newData[16] = 0;
            newData[17] = 0;
            ushort crc = CalculateCRC(newData);
            newData[16] = (byte)(crc & 0xFF);
            newData[17] = (byte)((crc >> 8) & 0xFF);
            return newData;
        }

        /// <summary>
        /// Calculates the CRC.
        /// </summary>
        /// <param name="KeyBlock">The key block.</param>
        /// <returns>The calculated CRC.</returns>
        private static ushort CalculateCRC(byte[] KeyBlock)
        {
            // Bitwise CRC, least significant bit first, over every byte. Changing the mask or the
            // bit order makes all existing install data fail its check.
            ushort CRC = 0;
            foreach (byte KeyByte in KeyBlock)
            {
                byte v = KeyByte;
                for (int J = 0; J < 8; J++)
                {
                    if (((CRC ^ v) & 1) == 1)
                    {
                        CRC = (ushort)((CRC >> 1) ^ 40961);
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
    }
}
