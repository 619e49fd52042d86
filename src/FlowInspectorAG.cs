using FlowInspector3.Properties;
using Serilog;
using System.IO.Ports;

namespace FlowInspector3
{
    /// <summary>
    /// Selects whether a data message expects only the send to complete or also a data reply to be
    /// read back.
    /// </summary>
    public enum AGDataMessageType
    {
        SEND_MESSAGE_NO_RESPONSE = 0,
        SEND_MESSAGE_DATA_RESPONSE = 1
    }

    /// <summary>
    /// States of the main response parser, advancing from STX to ETX before reaching COMPLETE.
    /// </summary>
    public enum AGMainResponseState
    {
        UNINITIALIZED = 0,
        IDLE,
        BAD_BYTE_RECEIVED,
        WAIT_FOR_STX,
        WAIT_FOR_ETX,
        COMPLETE,
    }

    public enum AGDataResponseState
    {
        UNINITIALIZED = 0,
        IDLE,
        WAITING_FOR_CMD_ECHO,   // The first byte of the response is the command that was entered.  This checks that the device returned the correct command
        WAITING_FOR_LENGTH_OF_DATA,
        WAITING_FOR_DATA,
        WAIT_FOR_ENDOFDATA_MARKER,
        BAD_BYTE_RECEIVED,
        COMPLETE,
    }
}
