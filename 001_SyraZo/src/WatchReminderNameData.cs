namespace SyraZo
{
    using System;
    using SyraZo.Internal;

    /// <summary>
    /// Read/write data of the reminder name.
    /// </summary>
    public class WatchReminderNameData : IWatchData
    {
        /// <summary>
        /// Index of reminder no.
        /// </summary>
        private const int ReminderNoOffset = 0;

        /// <summary>
        /// Index of reminder name.
        /// </summary>
        private const int ReminderNameOffset = 1;

        /// <summary>
        /// Max length of reminder name
        /// </summary>
        private const int ReminderNameLength = 18;

        /// <summary>
        /// Value for I/O with watch.
        /// </summary>
        private readonly byte[] mValue;

        #region IWatchData

        /// <summary>
        /// Get the target type of this object.
        /// </summary>
        public WatchConstants.GattTarget Target
        {
            get
            {
                return WatchConstants.GattTarget.ReminderName;
            }
        }

        /// <summary>
        /// Get the value for uploading to watch.
        /// </summary>
        public byte[] Value
        {
            get
            {
                return mValue;
            }
        }

        #endregion

        /// <summary>
        /// Get the validity of the value.
        /// </summary>
        public bool ValidData
        {
            get
            {
                if (mValue.Length == 0)
                {
                    return false;
                }
                // Byte 0 is the reminder number, so the data counts as valid only when some name
                // byte is not zero.
                for (int i = 1; i < mValue.Length; i++)
                {
                    if (mValue[i] != 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Get/set reminder no.
        /// </summary>
        public int ReminderNo
        {
            get
            {
                return mValue[ReminderNoOffset];
            }

            set
            {
                mValue[ReminderNoOffset] = (byte)value;
            }
        }

        /// <summary>
        /// Get/set reminder name.
        /// </summary>
        public string ReminderName
        {
            get
            {
                return WatchTextConverter.GetText(mValue, ReminderNameOffset);
            }

            set
            {
                // The name is encoded to fit the 18 bytes after the number byte. Bytes past the
                // encoded length are left as they were.
                var bytes = WatchTextConverter.GetBinary(value, mValue.Length - ReminderNameOffset);
                Array.Copy(bytes, 0, mValue, ReminderNameOffset, Math.Min(bytes.Length, mValue.Length - ReminderNameOffset));
            }
        }

        /// <summary>
        /// Get/set reminder binary name.
        /// </summary>
        public byte[] ReminderNameBinary
        {
            get
            {
                var length = 0;
                // The name runs up to the first zero byte, or to the end of the 18-byte field if
                // none is found.
                for (; ReminderNameOffset + length < mValue.Length; length++)
                {
                    if (mValue[ReminderNameOffset + length] == 0)
                    {
                        break;
                    }
                }
                var ret = new byte[length];
                Array.Copy(mValue, ReminderNameOffset, ret, 0, length);
                return ret;
            }

            set
            {
                // The whole name field is zero-filled first, so a shorter or null value clears any
                // old bytes. Longer input is cut to 18 bytes.
                var tBinary = new byte[mValue.Length - ReminderNameOffset];
                if (value != null)
                {
                    Array.Copy(value, tBinary, Math.Min(value.Length, tBinary.Length));
                }
                Array.Copy(tBinary, 0, mValue, ReminderNameOffset, tBinary.Length);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SyraZo.WatchReminderNameData"/> class.
        /// </summary>
        /// <param name="value">The Reminder name data of binary.</param>
        public WatchReminderNameData(byte[] value)
        {
            // The buffer is always 19 bytes (number byte plus name). Shorter input is padded with
            // zeros and longer input is cut. A null value throws.
            mValue = new byte[ReminderNameLength + 1];
            Array.Copy(value, mValue, Math.Min(value.Length, mValue.Length));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SyraZo.WatchReminderNameData"/> class.
        /// </summary>
        public WatchReminderNameData() : this(new byte[ReminderNameLength + 1])
        {
        }
    }
}
