using System.Collections.Generic;

namespace FlowInspector3
{
    /// <summary>
    /// Frames one data logger reply, fed byte by byte as Device reads it from the port (the
    /// message forms are described with the commands in Globals.Device.cs). It checks the frame
    /// only; Device checks the echo, the CRC and the contents.
    /// </summary>
    public class SerialStateMachine
    {
        public const byte STX = 0x02;
        public const byte ETX = 0x03;
        public const byte ACK = 0x06;
        public const byte AGEndOfDataMarker = 0x5A;

        public DeviceTypes DeviceType { get; private set; }
        public DeviceCommands Command { get; private set; }
        public FTMessageType FTMessage { get; private set; }
        public FTResponseState FTState { get; private set; }
        public AGDataResponseState AGState { get; private set; }

        /// <summary>Every byte of the reply so far, from its first (for FT, its STX).</summary>
        public List<byte> lsFullResponse = new List<byte>();
        /// <summary>The bytes the length counts: for FT, the data block version and the data.</summary>
        public List<byte> lsDataBytes = new List<byte>();
        /// <summary>The count the reply's length gives, once it has been read.</summary>
        public int ResponseLengthExpected { get; private set; }
        public int ResponseLengthReceived { get { return lsDataBytes.Count; } }
        /// <summary>Set every 1000 data bytes, so that Device shows the progress; Device clears it.</summary>
        public bool UpdateStatusDataBytesRx = false;

        /// <summary>A whole reply was framed.</summary>
        public bool IsValid
        {
            get { return IsAG ? AGState == AGDataResponseState.COMPLETE : FTState == FTResponseState.COMPLETE; }
        }

        private bool IsAG { get { return DeviceType == DeviceTypes.AG_V2_DATA; } }

        // The FT reply's fixed parts: the 4 byte acknowledgement, then the echo and 3 length bytes.
        private const int AckLength = 4;
        private const int DataStart = AckLength + 1 + 3;
        // The AG reply's echo and 3 length bytes.
        private const int AGDataStart = 1 + 3;

        public SerialStateMachine(DeviceTypes DeviceType, DeviceCommands Command)
        {
            this.DeviceType = DeviceType;
            this.Command = Command;
            switch (Command)
            {
                case DeviceCommands.FT_DATA_SET_RESET_PROCESSOR:
                    FTMessage = FTMessageType.COMMAND_ACK;
                    break;
                case DeviceCommands.FT_DATA_SET_CLEAR_EVENT_LOG:
                    FTMessage = FTMessageType.COMMAND_ACK_AND_COMPLETE;
                    break;
                case DeviceCommands.FT_DATA_SET_ERASE_EEPROM:
                case DeviceCommands.FT_DATA_SET_METER_SETTINGS:
                case DeviceCommands.FT_DATA_SET_RTC_UTC:
                case DeviceCommands.FT_DATA_SET_RTC_TIMESTAMP_INTERVAL:
                    FTMessage = FTMessageType.COMMAND_CHECKSUM_ACK_AND_COMPLETE;
                    break;
                default:
                    FTMessage = FTMessageType.COMMAND_ACK_AND_RESPONSE_CHECKSUM;
                    break;
            }
            FTState = FTResponseState.WAIT_FOR_ACK_STX;
            AGState = AGDataResponseState.WAITING_FOR_CMD_ECHO;
        }

        /// <summary>
        /// Takes the next byte of the reply; false once the reply is whole or a byte broke it.
        /// </summary>
        public bool ProcessByte_ReturnMoreBytesExpected(byte b)
        {
            // Bytes before an FT reply's STX, such as noise as the logger wakes, are not part of it.
            if (!IsAG && FTState == FTResponseState.WAIT_FOR_ACK_STX && b != STX)
                return true;
            lsFullResponse.Add(b);
            int count = lsFullResponse.Count;
            if (IsAG)
            {
                switch (AGState)
                {
                    case AGDataResponseState.WAITING_FOR_CMD_ECHO:
                        AGState = AGDataResponseState.WAITING_FOR_LENGTH_OF_DATA;
                        break;
                    case AGDataResponseState.WAITING_FOR_LENGTH_OF_DATA:
                        ResponseLengthExpected = (ResponseLengthExpected << 8) | b;
                        if (count == AGDataStart)
                            AGState = ResponseLengthExpected > 0 ? AGDataResponseState.WAITING_FOR_DATA : AGStateAfterData();
                        break;
                    case AGDataResponseState.WAITING_FOR_DATA:
                        AddDataByte(b);
                        if (lsDataBytes.Count == ResponseLengthExpected)
                            AGState = AGStateAfterData();
                        break;
                    case AGDataResponseState.WAIT_FOR_ENDOFDATA_MARKER:
                        AGState = b == AGEndOfDataMarker ? AGDataResponseState.COMPLETE : AGDataResponseState.BAD_BYTE_RECEIVED;
                        break;
                }
                return AGState != AGDataResponseState.COMPLETE && AGState != AGDataResponseState.BAD_BYTE_RECEIVED;
            }

            switch (FTState)
            {
                case FTResponseState.WAIT_FOR_ACK_STX:
                    FTState = FTResponseState.WAIT_FOR_ACK_ETX;
                    break;
                case FTResponseState.WAIT_FOR_COMPLETE_STX:
                    FTState = b == STX ? FTResponseState.WAIT_FOR_COMPLETE_ETX : FTResponseState.BAD_BYTE_RECEIVED;
                    break;
                case FTResponseState.WAIT_FOR_ACK_ETX:
                    if (count == AckLength)
                        FTState = b != ETX ? FTResponseState.BAD_BYTE_RECEIVED : FTStateAfterAck();
                    break;
                case FTResponseState.WAIT_FOR_COMPLETE_ETX:
                    if (count == 2 * AckLength)
                        FTState = b == ETX ? FTResponseState.COMPLETE : FTResponseState.BAD_BYTE_RECEIVED;
                    break;
                case FTResponseState.WAIT_FOR_COMMAND_ECHO:
                    FTState = FTResponseState.WAIT_FOR_LENGTH;
                    break;
                case FTResponseState.WAIT_FOR_LENGTH:
                    ResponseLengthExpected = (ResponseLengthExpected << 8) | b;
                    if (count == DataStart)
                        FTState = ResponseLengthExpected > 0 ? FTResponseState.WAIT_FOR_DATABLOCK_VERSION : FTResponseState.WAIT_FOR_CHECKSUM;
                    break;
                case FTResponseState.WAIT_FOR_DATABLOCK_VERSION:
                case FTResponseState.WAIT_FOR_DATA:
                    AddDataByte(b);
                    FTState = lsDataBytes.Count == ResponseLengthExpected ? FTResponseState.WAIT_FOR_CHECKSUM : FTResponseState.WAIT_FOR_DATA;
                    break;
                case FTResponseState.WAIT_FOR_CHECKSUM:
                    if (count == DataStart + ResponseLengthExpected + 2)
                        FTState = FTResponseState.COMPLETE;
                    break;
            }
            return FTState != FTResponseState.COMPLETE && FTState != FTResponseState.BAD_BYTE_RECEIVED;
        }

        /// <summary>
        /// A refusal (any code but ACK, such as the clock's need of setup) ends the reply.
        /// </summary>
        private FTResponseState FTStateAfterAck()
        {
            if (lsFullResponse[2] != ACK || FTMessage == FTMessageType.COMMAND_ACK)
                return FTResponseState.COMPLETE;
            if (FTMessage == FTMessageType.COMMAND_ACK_AND_RESPONSE_CHECKSUM)
                return FTResponseState.WAIT_FOR_COMMAND_ECHO;
            return FTResponseState.WAIT_FOR_COMPLETE_STX;
        }

        private AGDataResponseState AGStateAfterData()
        {
            return Command == DeviceCommands.AG_V2_DATA_GET_FLOWDATA_LOG ? AGDataResponseState.WAIT_FOR_ENDOFDATA_MARKER : AGDataResponseState.COMPLETE;
        }

        private void AddDataByte(byte b)
        {
            lsDataBytes.Add(b);
            if (lsDataBytes.Count % 1000 == 0)
                UpdateStatusDataBytesRx = true;
        }
    }
}
