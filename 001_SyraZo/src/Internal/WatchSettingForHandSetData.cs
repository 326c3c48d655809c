/*
 * Encodes and decodes the payload for the HandSetSetting GATT target. Value packs Commands into a
 * single length byte followed by four bytes per command, and the byte-array constructor parses the
 * same layout back into Commands. A list built by one side therefore round-trips through the
 * other, apart from bits the packing drops.
 */
using System;
using System.Collections.Generic;

namespace SyraZo.Internal
{
    class WatchSettingForHandSetData : IWatchData
    {
        public WatchConstants.GattTarget Target
        {
            get
            {
                return WatchConstants.GattTarget.HandSetSetting;
            }
        }

        public byte[] Value
        {
            get
            {
                var comms = Commands;

                int commandCount = comms.Count;
                // Only 1 to 4 commands are accepted, so the length byte is 4 to 16 and the buffer
                // is 5 to 17 bytes long.
                if (commandCount == 0 || Commands.Count > 4)
                {
                    throw new InvalidOperationException("Invalid HandSetCommand count. count=" + commandCount);
                }

                int len = commandCount * 4;

                // バイト列の作成
                byte[] buf = new byte[1 + len];
                int i = 0;

                // The first byte counts only the command bytes after it: two commands give 8.
                buf[i++] = (byte)len;

                foreach (HandSetCommand comm in comms)
                {
                    int commandId = (int)comm.CommandId;
                    int motorNum = comm.MotorNum;
                    UInt32 counter = comm.Counter;

                    // Motor number goes in the high nibble and command id in the low nibble, so
                    // motor 2 with id 1 gives 0x21. Values above 15 lose their upper bits.
                    buf[i++] = (byte)(0xf0 & (motorNum << 4) | (0xf & commandId));
                    // The counter is written as 24-bit little-endian: 0x012345 becomes 45 23 01.
                    // Bits above bit 23 are dropped.
                    buf[i++] = (byte)(counter & 0xff);
                    buf[i++] = (byte)(counter >> 8 & 0xff);
                    buf[i++] = (byte)(counter >> 16 & 0xff);
                }

                return buf;
            }
        }

        public List<HandSetCommand> Commands { get; } = new List<HandSetCommand>();

        public WatchSettingForHandSetData()
        {
        }

        public WatchSettingForHandSetData(byte[] value)
        {
            if (value == null || value.Length == 0)
            {
                throw new InvalidOperationException("Invalid HandSetCommand data . value is empty.");
            }

            uint commandsByteLength = (UInt32)value[0];     // 先頭1バイト

            // The declared length must be a multiple of 4 and fit in the array. Extra trailing
            // bytes are ignored, and a length byte of 0 yields an empty Commands list.
            if (commandsByteLength % 4 != 0 || commandsByteLength + 1 > value.Length)
            {
                throw new InvalidOperationException("Invalid HandSetCommand data . length=" + value.Length + ", [0]=" + commandsByteLength);
            }

            // [1]以降から4バイトずつ
            int i = 1;
            while (i < commandsByteLength + 1)
            {
                byte dataL = value[i++];
                int commandId = dataL & 0xf;
                int motorNum = (dataL & 0xf0) >> 4;

                byte dataMH = value[i++];
                byte dataH = value[i++];
                byte dataHH = value[i++];

                // Rebuilds the 24-bit counter from the three little-endian bytes written by Value.
                UInt32 count = ((UInt32)dataHH << 16 | (UInt32)dataH << 8 | dataMH);

                // Enum.ToObject does not check the id, so a nibble with no named HandSetCommandId
                // member still becomes an enum value.
                Commands.Add(new HandSetCommand
                {
                    CommandId = (HandSetCommandId)Enum.ToObject(typeof(HandSetCommandId), commandId),
                    MotorNum = motorNum,
                    Counter = count,
                });
            }
        }
    }
}
