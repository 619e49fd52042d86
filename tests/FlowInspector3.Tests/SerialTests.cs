/*
 * Checks the bytes exchanged with a data logger. The fixed FT commands carry their data length and
 * a Modbus CRC. Replies built here are fed one byte at a time into SerialStateMachine, which must
 * ask for more until the last byte and then hold the whole reply as valid. The collected reply is
 * then checked and sliced at the offsets Device uses and passed to the decoders. Broken replies
 * must leave the machine invalid, whether it is still waiting or has stopped.
 */
using System;
using System.Linq;
using Xunit;

namespace FlowInspector3.Tests
{
    /// <summary>
    /// The data logger commands as Device builds them, and replies built here as a logger sends
    /// them, fed byte by byte through SerialStateMachine and then Device's own checks and parsing.
    /// The port itself (System.IO.Ports of net48) can't run here.
    /// </summary>
    public class SerialTests
    {
        private static byte[] Bytes(params object[] parts) => DecoderTests.Block(parts);

        private static bool CRCValid(byte[] message)
        {
            // The CRC covers every byte but the last two, which hold it in the order
            // ByteArrayToUShort reads them.
            return Utilities.ByteArrayModbusCRCAsUShort(message.Take(message.Length - 2).ToArray()) == Utilities.ByteArrayToUShort(message, message.Length - 2);
        }

        /// <summary>An FT read's reply: the acknowledgement, then the message with its data and CRC.</summary>
        private static byte[] FTReply(byte command, params object[] data)
        {
            byte[] body = Bytes(data);
            // A message is the command, a zero, the body length as high and low bytes, the body,
            // then two placeholder bytes. For example, a 300-byte body gives length bytes 1 and
            // 44.
            byte[] message = Bytes(command, 0, body.Length >> 8, body.Length & 0xFF, body, 0, 0);
            // The CRC goes in last, computed over everything before the placeholders.
            Utilities.ByteArrayReplaceLast2BytesWithModbusCRC(ref message);
            // The message follows a four-byte acknowledgement: 0x02, the echoed command, 0x06,
            // 0x03.
            return Bytes(0x02, command, 0x06, 0x03, message);
        }

        /// <summary>The reply as Device gets it from the state machine, which takes it all and nothing more.</summary>
        private static byte[] Receive(DeviceTypes device, DeviceCommands command, byte[] reply)
        {
            var machine = new SerialStateMachine(device, command);
            for (int i = 0; i < reply.Length; i++)
            {
                // Every byte but the last must report more expected and the last must report none,
                // so the machine neither stops early nor waits past the reply.
                Assert.Equal(i < reply.Length - 1, machine.ProcessByte_ReturnMoreBytesExpected(reply[i]));
            }
            Assert.True(machine.IsValid);
            // lsFullResponse holds every byte taken, acknowledgement included.
            return machine.lsFullResponse.ToArray();
        }

        [Fact]
        public void FTCommandsCarryTheirLengthAndModbusCRC()
        {
            // Commands that carry no data.
            byte[][] fixedCommands = { Globals.ByteArrayGetFTFirmwareVersion, Globals.ByteArrayGetFTMeterSettings, Globals.ByteArrayGetFTRTCCheckInterval,
                Globals.ByteArrayGetFTRTCUTC, Globals.ByteArrayGetFTDataLog, Globals.ByteArrayGetFTEventLog, Globals.ByteArraySetFTClearEventLog,
                Globals.ByteArraySetFTResetProcessor, Globals.ByteArraySetFTClearEEPROM };
            // Each is six bytes, four of header and two of CRC, with a length byte of zero and a
            // CRC that checks.
            Assert.All(fixedCommands, c => Assert.True(c.Length == 6 && c[3] == 0 && CRCValid(c)));
            // Their first bytes, the command codes, are all different.
            Assert.Equal(fixedCommands.Length, fixedCommands.Select(c => c[0]).Distinct().Count());

            // FT_DATA_SET_RTC_UTC, as GetCommandByteArray and ExecuteCommandProcess build it.
            byte[] setClock = Utilities.ByteArrayCopy(Globals.ByteArraySetFTRTCUTC);
            Utilities.ByteArrayReplaceDataBytesForSettingFTRTC(ref setClock);
            Utilities.ByteArrayReplaceLast2BytesWithModbusCRC(ref setClock);
            Assert.True(CRCValid(setClock));
            // The length byte counts the data only: the message length less six.
            Assert.Equal(setClock.Length - 6, setClock[3]);
            // The six bytes from offset 5 read back as a time within the last five seconds of UTC
            // now, with the year stored less 2000.
            Assert.InRange(Utilities.SixBytesToDateTime_Add2000ToYear(setClock, 5), DateTime.UtcNow.AddSeconds(-5), DateTime.UtcNow);

            Assert.Equal((byte)(Globals.ByteArraySetFTRTCCheckInterval.Length - 6), Globals.ByteArraySetFTRTCCheckInterval[3]);
            // The FT meter settings command carries 1 + 31 data bytes, 38 bytes in all, one data
            // byte more than AG's 31.
            Assert.Equal(1 + 31, Globals.ByteArraySetFTMeterSettings[3]);
            Assert.Equal(1 + 31 + 6, Globals.ByteArraySetFTMeterSettings.Length);
            Assert.Equal(31, Globals.ByteArraySetAGMeterSettings[3]);
        }

        [Fact]
        public void FTReadReplyIsFramedAsDeviceChecksAndSlicesIt()
        {
            byte[] reply = FTReply(0x2B, 1, "CP-2.01", 0, "F4", 0);
            byte[] response = Receive(DeviceTypes.FT_DATA, DeviceCommands.FT_DATA_GET_FIRMWARE_VERSION, reply);

            // IsResponseValidForCommand: the echo twice, the CRC from the second echo, the data
            // block version at 8; ParseValidResponse: the data from 8, less the CRC.
            Assert.Equal(reply, response);
            // The command appears at 1 in the acknowledgement and again at 4, as the message's
            // first byte.
            Assert.Equal(response[1], response[4]);
            // The CRC is checked from the second echo at 4 to the end.
            Assert.True(CRCValid(response.Skip(4).ToArray()));
            // Offset 8 lies past the four-byte acknowledgement and the four-byte header, at the
            // first data byte, the data block version.
            Assert.Equal(Globals.ByteArraySupportedDataBlockVersions[0], response[8]);
            // The decoder gets the data from 8 up to, but not including, the two CRC bytes.
            var version = new FTFirmwareVersionRead(Utilities.ByteArraySubarray(response, 8, response.Length - 2 - 8));
            Assert.Equal(("CP-2.01", "F4"), (version.FirmwareVersionASCII, version.IDType2));
        }

        [Fact]
        public void ClockReplyNamingTheClockUnsetReachesTheDecoder()
        {
            // IsResponseValidForCommand takes this short reply and ParseValidResponse passes it whole.
            byte[] response = Receive(DeviceTypes.FT_DATA, DeviceCommands.FT_DATA_GET_RTC_UTC, Bytes(0x02, 0x27, 22, 0x03));

            // This four-byte reply, with another byte where 0x06 stands, is passed whole, and
            // FTRTCStatus reads it as a clock that needs setting up.
            Assert.True(new FTRTCStatus(DateTime.Now, DateTime.UtcNow, response).RTCRequiresSetup);
        }

        [Fact]
        public void AGMeterSettingsReplyIsFramedAsDeviceChecksAndSlicesIt()
        {
            byte[] settings = Bytes(Utilities.DateTimeToDLByteArray(new DateTime(2024, 5, 1)), "654321", 0, "AG ID".PadRight(17, '\0'), 0, 60, 1, "IM", new byte[18]);
            byte[] response = Receive(DeviceTypes.AG_V2_DATA, DeviceCommands.AG_V2_DATA_GET_METER_SETTINGS, Bytes(0x12, 0, 0, 51, settings));

            // An AG reply has no acknowledgement: the command 0x12, two zeros, the length 51, then
            // the data, 55 bytes in all.
            Assert.Equal((55, (byte)0x12), (response.Length, response[0]));
            // The data runs from offset 4 to the end, with no CRC to leave off.
            var read = new AGMeterSettingsRead(Utilities.ByteArraySubarray(response, 4, response.Length - 4), DateTime.Now);
            Assert.Equal(("654321", "IM", true), (read.DLNText7, read.IDType2, read.Valid));
        }

        /// <summary>
        /// The FT set is acknowledged and then completed by a second frame. The AG_NEW_DATA reset
        /// needs only the acknowledgement. The AG_V2 log reply is four header bytes, the 4 data
        /// bytes its length gives, and an end marker.
        /// </summary>
        [Theory]
        [InlineData(DeviceTypes.FT_DATA, DeviceCommands.FT_DATA_SET_RTC_UTC, new byte[] { 0x02, 0x26, 0x06, 0x03, 0x02, 0x26, 0x09, 0x03 })]
        [InlineData(DeviceTypes.AG_NEW_DATA, DeviceCommands.FT_DATA_SET_RESET_PROCESSOR, new byte[] { 0x02, 0x2A, 0x06, 0x03 })]
        [InlineData(DeviceTypes.AG_V2_DATA, DeviceCommands.AG_V2_DATA_GET_FLOWDATA_LOG, new byte[] { 0x13, 0, 0, 4, 0, 10, 0, 20, 0x5A })]
        public void WriteAndLogRepliesAreFramed(DeviceTypes device, DeviceCommands command, byte[] reply)
        {
            Assert.Equal(reply, Receive(device, command, reply));
        }

        [Theory]
        [InlineData(DeviceTypes.FT_DATA, DeviceCommands.FT_DATA_GET_METER_SETTINGS, new byte[] { 0x00, 0x21 }, true)]                        // noise, no STX yet
        [InlineData(DeviceTypes.FT_DATA, DeviceCommands.FT_DATA_SET_CLEAR_EVENT_LOG, new byte[] { 0x02, 0x24, 0x06, 0x07 }, false)]          // no ETX
        [InlineData(DeviceTypes.FT_DATA, DeviceCommands.FT_DATA_SET_CLEAR_EVENT_LOG, new byte[] { 0x02, 0x24, 0x06, 0x03 }, true)]           // completion not yet come
        [InlineData(DeviceTypes.FT_DATA, DeviceCommands.FT_DATA_SET_CLEAR_EVENT_LOG, new byte[] { 0x02, 0x24, 0x06, 0x03, 0x24 }, false)]    // completion without STX
        [InlineData(DeviceTypes.FT_DATA, DeviceCommands.FT_DATA_GET_EVENT_LOG, new byte[] { 0x02, 0x25, 0x06, 0x03, 0x25, 0, 0, 2, 1 }, true)] // cut off in the data
        [InlineData(DeviceTypes.AG_V2_DATA, DeviceCommands.AG_V2_DATA_GET_FLOWDATA_LOG, new byte[] { 0x13, 0, 0, 2, 0, 10, 0x00 }, false)]    // wrong end marker
        public void BrokenRepliesAreNotValid(DeviceTypes device, DeviceCommands command, byte[] reply, bool moreExpected)
        {
            var machine = new SerialStateMachine(device, command);
            // ToArray feeds every byte, even after one returns false, and keeps only the last
            // answer. True means the machine is still waiting; false means it stopped on a byte
            // that breaks the frame.
            bool more = reply.Select(machine.ProcessByte_ReturnMoreBytesExpected).ToArray().Last();

            Assert.Equal(moreExpected, more);
            // In either case the reply is not valid.
            Assert.False(machine.IsValid);
        }
    }
}
