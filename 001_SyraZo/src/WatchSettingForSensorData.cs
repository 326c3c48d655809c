/*
 * Exposes bit flags packed into a five-byte array, one byte per group: altitude at 0, barometer at
 * 1, temperature at 2, GPS at 3 and fix-unit flags at 4. Each property reads or changes a single
 * bit in place and leaves the other bits of that byte as they were. When a property's byte lies
 * past the end of the array, its getter returns false and its setter does nothing, so a shorter
 * buffer just hides the missing groups. The array is held by reference, so writes reach the
 * caller's buffer and Value.
 */
namespace SyraZo
{
    public class WatchSettingForSensorData : IWatchData
    {
        public WatchConstants.GattTarget Target
        {
            get
            {
                return WatchConstants.GattTarget.SensorSetting;
            }
        }

        public byte[] Value
        {
            get
            {
                return mValue;
            }
        }

        public bool UseGraphForAlti
        {
            get
            {
                // Bit 0 of byte 0. For a byte of 0x05 the AND gives 0x01, so this reads true.
                return AltiOffset < Value.Length ? (Value[AltiOffset] & AltiUseGraphBitMask) != 0 : false;
            }
            set
            {
                // Byte 0 holds five altitude flags, so each branch changes one bit and leaves the
                // other four alone.
                if (AltiOffset < Value.Length)
                {
                    if (value)
                    {
                        Value[AltiOffset] |= AltiUseGraphBitMask;
                    }
                    else
                    {
                        // ~ turns the mask into a negative int, so the AND is cast back to byte;
                        // with mask 0x01, a byte of 0x07 becomes 0x06.
                        Value[AltiOffset] = (byte) (Value[AltiOffset] & ~AltiUseGraphBitMask);
                    }
                }
            }
        }

        public bool UseFeetForAlti
        {
            get
            {
                // Bit 1 of byte 0; clearing it on a byte of 0x03 leaves 0x01, so the graph flag
                // stays set.
                return AltiOffset < Value.Length ? (Value[AltiOffset] & AltiUseFeetBitMask) != 0 : false;
            }
            set
            {
                if (AltiOffset < Value.Length)
                {
                    if (value)
                    {
                        // |= on a byte with a constant int mask compiles because the constant fits
                        // in a byte; only bit 1 is set.
                        Value[AltiOffset] |= AltiUseFeetBitMask;
                    }
                    else
                    {
                        Value[AltiOffset] = (byte) (Value[AltiOffset] & ~AltiUseFeetBitMask);
                    }
                }
            }
        }

        public bool UseLongIntervalForAlti
        {
            get
            {
                // Bit 2 of byte 0; setting it on 0x03 gives 0x07.
                return AltiOffset < Value.Length ? (Value[AltiOffset] & AltiUseLongIntervalBitMask) != 0 : false;
            }
            set
            {
                if (AltiOffset < Value.Length)
                {
                    if (value)
                    {
                        Value[AltiOffset] |= AltiUseLongIntervalBitMask;
                    }
                    else
                    {
                        Value[AltiOffset] = (byte) (Value[AltiOffset] & ~AltiUseLongIntervalBitMask);
                    }
                }
            }
        }

        public bool UseSecondHandIndicatorForAlti
        {
            get
            {
                // Bit 3 of byte 0, mask 0x08.
                return AltiOffset < Value.Length ? (Value[AltiOffset] & AltiUseSecondHandIndicatorBitMask) != 0 : false;
            }
            set
            {
                if (AltiOffset < Value.Length)
                {
                    if (value)
                    {
                        Value[AltiOffset] |= AltiUseSecondHandIndicatorBitMask;
                    }
                    else
                    {
                        Value[AltiOffset] = (byte) (Value[AltiOffset] & ~AltiUseSecondHandIndicatorBitMask);
                    }
                }
            }
        }

        public bool UseLongRangeForAlti
        {
            get
            {
                // Bit 4 of byte 0, the highest altitude flag; bits 5 to 7 of this byte are not
                // read or written by this class.
                return AltiOffset < Value.Length ? (Value[AltiOffset] & AltiUseLongRangeBitMask) != 0 : false;
            }
            set
            {
                if (AltiOffset < Value.Length)
                {
                    if (value)
                    {
                        Value[AltiOffset] |= AltiUseLongRangeBitMask;
                    }
                    else
                    {
                        Value[AltiOffset] = (byte) (Value[AltiOffset] & ~AltiUseLongRangeBitMask);
                    }
                }
            }
        }

        public bool UseGraphForBaro
        {
            get
            {
                // Barometer flags start again at bit 0, now in byte 1, so the mask value 0x01
                // names a different setting here than in byte 0.
                return BaroOffset < Value.Length ? (Value[BaroOffset] & BaroUseGraphBitMask) != 0 : false;
            }
            set
            {
                if (BaroOffset < Value.Length)
                {
                    if (value)
                    {
                        Value[BaroOffset] |= BaroUseGraphBitMask;
                    }
                    else
                    {
                        Value[BaroOffset] = (byte) (Value[BaroOffset] & ~BaroUseGraphBitMask);
                    }
                }
            }
        }

        public bool UseInHgForBaro
        {
            get
            {
                // Bit 1 of byte 1; a one-byte array reads this as false because byte 1 does not
                // exist.
                return BaroOffset < Value.Length ? (Value[BaroOffset] & BaroUseInHgBitMask) != 0 : false;
            }
            set
            {
                if (BaroOffset < Value.Length)
                {
                    if (value)
                    {
                        Value[BaroOffset] |= BaroUseInHgBitMask;
                    }
                    else
                    {
                        Value[BaroOffset] = (byte) (Value[BaroOffset] & ~BaroUseInHgBitMask);
                    }
                }
            }
        }

        public bool UseSecondHandIndicatorForBaro
        {
            get
            {
                // Bit 2 of byte 1, the last barometer flag.
                return BaroOffset < Value.Length ? (Value[BaroOffset] & BaroUseSecondHandIndicatorBitMask) != 0 : false;
            }
            set
            {
                if (BaroOffset < Value.Length)
                {
                    if (value)
                    {
                        Value[BaroOffset] |= BaroUseSecondHandIndicatorBitMask;
                    }
                    else
                    {
                        Value[BaroOffset] = (byte) (Value[BaroOffset] & ~BaroUseSecondHandIndicatorBitMask);
                    }
                }
            }
        }

        public bool UseGraphForTemp
        {
            get
            {
                // Bit 0 of byte 2; it needs an array of at least three bytes to take effect.
                return TempOffset < Value.Length ? (Value[TempOffset] & TempUseGraphBitMask) != 0 : false;
            }
            set
            {
                if (TempOffset < Value.Length)
                {
                    if (value)
                    {
                        Value[TempOffset] |= TempUseGraphBitMask;
                    }
                    else
                    {
                        Value[TempOffset] = (byte) (Value[TempOffset] & ~TempUseGraphBitMask);
                    }
                }
            }
        }

        public bool UseFahrenheitForTemp
        {
            get
            {
                // Bit 1 of byte 2; a default instance reads false here because its array starts
                // zeroed.
                return TempOffset < Value.Length ? (Value[TempOffset] & TempUseFahrenheitBitMask) != 0 : false;
            }
            set
            {
                if (TempOffset < Value.Length)
                {
                    if (value)
                    {
                        Value[TempOffset] |= TempUseFahrenheitBitMask;
                    }
                    else
                    {
                        Value[TempOffset] = (byte) (Value[TempOffset] & ~TempUseFahrenheitBitMask);
                    }
                }
            }
        }

        public bool UseMileForGps
        {
            get
            {
                // GPS flags start at bit 1 of byte 3; bit 0 of this byte has no property here and
                // keeps whatever value it arrived with.
                return GpsOffset < Value.Length ? (Value[GpsOffset] & GpsUseMileBitMask) != 0 : false;
            }
            set
            {
                if (GpsOffset < Value.Length)
                {
                    if (value)
                    {
                        Value[GpsOffset] |= GpsUseMileBitMask;
                    }
                    else
                    {
                        Value[GpsOffset] = (byte) (Value[GpsOffset] & ~GpsUseMileBitMask);
                    }
                }
            }
        }

        public bool UseHighRateForGps
        {
            get
            {
                // Bit 2 of byte 3, mask 0x04.
                return GpsOffset < Value.Length ? (Value[GpsOffset] & GpsUseHighRateBitMask) != 0 : false;
            }
            set
            {
                if (GpsOffset < Value.Length)
                {
                    if (value)
                    {
                        Value[GpsOffset] |= GpsUseHighRateBitMask;
                    }
                    else
                    {
                        Value[GpsOffset] = (byte) (Value[GpsOffset] & ~GpsUseHighRateBitMask);
                    }
                }
            }
        }
        public bool UseFeetForGps
        {
            get
            {
                // Bit 3 of byte 3; with a byte of 0x0E, all three GPS flags read true.
                return GpsOffset < Value.Length ? (Value[GpsOffset] & GpsUseFeetBitMask) != 0 : false;
            }
            set
            {
                if (GpsOffset < Value.Length)
                {
                    if (value)
                    {
                        Value[GpsOffset] |= GpsUseFeetBitMask;
                    }
                    else
                    {
                        Value[GpsOffset] = (byte) (Value[GpsOffset] & ~GpsUseFeetBitMask);
                    }
                }
            }
        }


        public bool IsNecessaryForFixUnitHT
        {
            get
            {
                // Bit 0 of byte 4, the last byte of the default five-byte buffer.
                return FixUnitOffset < Value.Length ? (Value[FixUnitOffset] & FixUnitIsNecessaryHTBitMask) != 0 : false;
            }
            set
            {
                if (FixUnitOffset < Value.Length)
                {
                    if (value)
                    {
                        Value[FixUnitOffset] |= FixUnitIsNecessaryHTBitMask;
                    }
                    else
                    {
                        Value[FixUnitOffset] = (byte) (Value[FixUnitOffset] & ~FixUnitIsNecessaryHTBitMask);
                    }
                }
            }
        }

        public bool IsNecessaryForFixUnitWT
        {
            get
            {
                // Bit 1 of byte 4; with an array of four bytes or fewer, both fix-unit flags read
                // false.
                return FixUnitOffset < Value.Length ? (Value[FixUnitOffset] & FixUnitIsNecessaryWTBitMask) != 0 : false;
            }
            set
            {
                if (FixUnitOffset < Value.Length)
                {
                    if (value)
                    {
                        Value[FixUnitOffset] |= FixUnitIsNecessaryWTBitMask;
                    }
                    else
                    {
                        Value[FixUnitOffset] = (byte) (Value[FixUnitOffset] & ~FixUnitIsNecessaryWTBitMask);
                    }
                }
            }
        }

        public WatchSettingForSensorData(byte[] value)
        {
            // Keeps the array by reference; there is no length check here, because each property
            // tests its own offset.
            mValue = value;
        }

        /// <summary>
        /// Five bytes cover offsets 0 to 4. A new array is zeroed, so the four unit writes below
        /// leave every byte at 0 and all flags read false.
        /// </summary>
        public WatchSettingForSensorData() : this(new byte[5])
        {
            UseFeetForAlti = false;
            UseInHgForBaro = false;
            UseFahrenheitForTemp = false;
            UseMileForGps = false;
        }

        /// <summary>
        /// Offsets are uint and are compared with the int Length; both widen to long, so the test
        /// works as an ordinary length check.
        /// </summary>
        private const uint AltiOffset = 0;
        private const int AltiUseGraphBitMask = 1 << 0;
        private const int AltiUseFeetBitMask = 1 << 1;
        private const int AltiUseLongIntervalBitMask = 1 << 2;
        private const int AltiUseSecondHandIndicatorBitMask = 1 << 3;
        private const int AltiUseLongRangeBitMask = 1 << 4;

        private const uint BaroOffset = 1;
        private const int BaroUseGraphBitMask = 1 << 0;
        private const int BaroUseInHgBitMask = 1 << 1;
        private const int BaroUseSecondHandIndicatorBitMask = 1 << 2;

        private const uint TempOffset = 2;
        private const int TempUseGraphBitMask = 1 << 0;
        private const int TempUseFahrenheitBitMask = 1 << 1;

        private const uint GpsOffset = 3;
        /// <summary>
        /// Mask values repeat between groups; only the offset tells which byte a mask applies to.
        /// </summary>
        private const int GpsUseMileBitMask = 1 << 1;
        private const int GpsUseHighRateBitMask = 1 << 2;
        private const int GpsUseFeetBitMask = 1 << 3;

        private const uint FixUnitOffset = 4;
        private const int FixUnitIsNecessaryHTBitMask = 1 << 0;
        private const int FixUnitIsNecessaryWTBitMask = 1 << 1;

        private readonly byte[] mValue;
    }
}
