/*
 * Holds two ordered lists of up to eight mode slots in a caller-supplied array: function modes in
 * bytes 0 to 7 and display modes in bytes 8 to 15. A 0xFF marks an empty slot. After loading and
 * after each setter, the affected list is compacted so chosen modes sit at the front in their
 * original order and empty slots trail. Getters treat slots past the array's end as empty.
 */
using System;

namespace SyraZo
{
    public class WatchSettingForModeCustomizeData : IWatchData
    {
        public WatchConstants.GattTarget Target
        {
            get { return WatchConstants.GattTarget.ModeCustomizeSetting; }
        }

        public byte[] Value
        {
            get { return mValue; }
        }
        private readonly byte[] mValue;

        public WatchSettingForModeCustomizeData(byte[] value)
        {
            mValue = value;
            // Because the lists are compacted on load, a list with gaps such as 3, 0xFF, 5 is
            // already seen as 3, 5, 0xFF by the first get.
            TrimNoSelectData(FunctionModeFirstOffset, FunctionModeMaxSize, 0xFF);
            TrimNoSelectData(DisplayModeFirstOffset, DisplayModeMaxSize, 0xFF);
        }

        private const int FunctionModeFirstOffset = 0;
        public const int FunctionModeMaxSize = 8;

        public CustomizeFunctionMode GetFunctionMode(int index)
        {
            if (index < 0 || FunctionModeMaxSize <= index)
            {
                throw new ArgumentException("index is out of bounds. index=" + index);
            }

            return (CustomizeFunctionMode)(index < Value.Length ? Value[index] : (byte)0xFF);
        }

        public void SetFunctionMode(int index, CustomizeFunctionMode mode)
        {
            if (index < 0 || FunctionModeMaxSize <= index)
            {
                throw new ArgumentException("index is out of bounds. index=" + index);
            }

            // Writing 0xFF clears a slot, and the trim that follows shifts later modes forward.
            // Setting slot 5 while slots 0 to 4 hold 0xFF moves the mode to slot 0.
            mValue[index] = (byte)mode;

            TrimNoSelectData(FunctionModeFirstOffset, FunctionModeMaxSize, 0xFF);
        }

        private const int DisplayModeFirstOffset = 8;
        public const int DisplayModeMaxSize = 8;

        public CustomizeDisplayMode GetDisplayMode(int index)
        {
            // The caller's index is shifted before the bounds check, so display slot 2 reads byte
            // 10 and any error message shows the shifted index.
            index += DisplayModeFirstOffset;
            if (index < DisplayModeFirstOffset || (DisplayModeFirstOffset + DisplayModeMaxSize) <= index)
            {
                throw new ArgumentException("index is out of bounds. index=" + index);
            }
            return (CustomizeDisplayMode)(index < Value.Length ? Value[index] : (byte)0xFF);
        }

        public void SetDisplayMode(int index, CustomizeDisplayMode mode)
        {
            index += DisplayModeFirstOffset;
            if (index < DisplayModeFirstOffset || (DisplayModeFirstOffset + DisplayModeMaxSize) <= index)
            {
                throw new ArgumentException("index is out of bounds. index=" + index);
            }

            mValue[index] = (byte)mode;

            TrimNoSelectData(DisplayModeFirstOffset, DisplayModeMaxSize, 0xFF);
        }

        private void TrimNoSelectData(int startIndex, int length, byte noSelectValue)
        {
            var value = this.Value;
            if (!(value.Length > startIndex))
            {
                return;
            }
            // Clips the range to the array, so a 12-byte array compacts only bytes 8 to 11 of the
            // display list.
            if (value.Length < startIndex + length)
            {
                length = value.Length - startIndex;
            }

            var resultIndex = startIndex;
            // Copies each non-empty byte down to the next write position. Since resultIndex never
            // passes srcIndex, no byte is overwritten before it is read.
            for (var srcIndex = startIndex; srcIndex < startIndex + length; srcIndex++)
            {
                if (value[srcIndex] != noSelectValue)
                {
                    value[resultIndex] = value[srcIndex];
                    resultIndex++;
                }
            }

            // Every slot from just after the last kept mode to the end of the range becomes 0xFF,
            // which removes leftover copies left by the move.
            for (var fillIndex = resultIndex; fillIndex < startIndex + length; fillIndex++)
            {
                value[fillIndex] = noSelectValue;
            }
        }
    }
}
