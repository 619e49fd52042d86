using System;
using System.Collections.Generic;

namespace FlowInspector3
{
    /// <summary>
    /// The record of every command sent to a data logger since the start, one entry for each
    /// command (its attempts included), written by Device as it sends and reads.
    /// </summary>
    public static class CommandResults
    {
        public static List<CommandResult> Commands = new List<CommandResult>();
    }

    public class CommandResult
    {
        /// <summary>The entry's index in CommandResults.Commands.</summary>
        public int ID;
        public DeviceCommands Command;
        public int Attempts;
        public int InitialCommandDelaySeconds;
        public bool PreambleDelaysUsed;

        public DateTime TxTime_Initial;
        public DateTime TxTime_Final;
        public DateTime RxTime_Initial;
        public DateTime RxTime_Final;
        /// <summary>From the command's last byte sent to the reply's last byte read.</summary>
        public TimeSpan CompleteReponseDelay;

        /// <summary>The bytes that went out, wake-up preamble included, and the last reply.</summary>
        public byte[] FullTransmit = new byte[0];
        public byte[] FullResponse = new byte[0];

        public bool ResponseValid;
        public bool NoResponse;
        public bool ResponseInvalid;
        /// <summary>A write was acknowledged but its completion never came.</summary>
        public bool PartialResponse;
        public int FailuresFromStateMachine;
        public int FailuresParsingReply;
        public int RetriesExceeded;
    }
}
