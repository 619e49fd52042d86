/*
 * Decodes a meter datalogger event log from raw bytes into a list of fixed 19-byte event records.
 * FTEventLog reads a leading data block version byte and checks that the remaining bytes split
 * evenly into 19-byte chunks. It then builds one FTEvent per chunk, counts selected event kinds
 * and captures the initial K-factor. Each FTEvent reads a common header (event ID, record format,
 * six-byte timestamp, next flow log index, integrity code) and decodes bytes 10–17 differently per
 * event ID into payload fields plus display strings. Parse problems are logged and clear Valid
 * instead of propagating, and one invalid event marks the whole log invalid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace FlowInspector3
{
   /// <summary>
   /// One decoded 19-byte event record. Only the payload fields belonging to the record's event ID
   /// are filled; the rest keep their type defaults (0, null or default DateTime).
   /// </summary>
   public class FTEvent
   {
      /// <summary>
      /// Private copy of the 19 bytes handed to the constructor, kept for the raw hex dump in
      /// ToString.
      /// </summary>
      public byte[] raw;

      #region Properties
      /// <summary>
      /// Zero-based position of this record within the event log; FTEventLog passes the loop
      /// counter, so event i came from bytes 1 + 19*i onward.
      /// </summary>
      public int OriginalIndex;
      /// <summary>
      /// Starts true and is cleared only when the constructor catches an exception, for example a
      /// chunk shorter than 19 bytes causing an index out of range.
      /// </summary>
      public bool Valid;
      /// <summary>
      /// Parsed from byte 0. The payload switch in the constructor, however, branches on the raw
      /// byte rather than on this field.
      /// </summary>
      public FTEventFromID EventID;
      public FTEventRecordFormat RecordFormat;
      public DateTime UTCDateTime;
      /// <summary>
      /// Two-byte value read at offsets 8–9 of every record, whatever the event kind.
      /// </summary>
      public UInt16 FlowLogIndex_Next;

      /// <summary>
      /// Block version, event ID and record code as single bytes; for NO_EVENT and EVENT_INVALID
      /// the last two hold the event the firmware attempted to record (bytes 11 and 12).
      /// </summary>
      public int Payload_EventRecordDataBlockVersion;
      public int Payload_EventID;
      public int Payload_EventRecordCode;

      /// <summary>
      /// Shared by EVENT_LOG_INITIALIZED and FIRMWARE_UPDATE, both decoded as a double from bytes
      /// 10–17; FTEventLog takes its initial K-factor from the EVENT_LOG_INITIALIZED case.
      /// </summary>
      public double Payload_KFactor_InitializeEvent_andFirmwareUpdate;

      // FIRMWARE_VERSION
      public string Payload_ASCIIFirmwareVersion_Brief;  // Maximum of 8 ASCII characters in the 10-byte payload area

      /// <summary>
      /// Filled only for FIRMWARE_STARTUP; a year before 2000 is read as a restart that did not
      /// follow a powerdown.
      /// </summary>
      public DateTime Payload_UTCDateTime_Powerdown;

      // CONTROLLED_RESET
      public FTEventResetCode Payload_ResetCode;

      // RTC_CHANGED
      public DateTime Payload_UTCDateTime_PreChange;
      /// <summary>
      /// Read from byte 17 for RTC_CHANGED, the last payload byte before the integrity code at 18.
      /// </summary>
      public FTEventChangeResult Payload_RTCChangeResult;

      // KFACTOR_CHANGED
      public double Payload_KFactor_Previous;

      // RTC_TIMESTAMP_EXPIRED
      public FTRTCBatteryStatus Payload_BatteryStatus;
      /// <summary>
      /// The overscale count is written by two event kinds at different offsets: bytes 12–13 for
      /// RTC_TIMESTAMP_EXPIRED and bytes 11–12 for FLOW_VALUES_OVERSCALE.
      /// </summary>
      public UInt16 Payload_FlowLogOverscaleCountSinceReset;
      public UInt16 Payload_FlowValuesOverrangeCountSinceReset;

      // RTC_TIMESTAMP_CHANGED
      public int Payload_LoggingInterval_New;
      public int Payload_LoggingInterval_Previous;
      public FTEventChangeResult Payload_RTCTimestampIntervalChangeResult;

      // FLOW_VALUES_OVERSCALE
      public UInt32 Payload_NormalizedOverscalePulseCountDiscardedSinceReset;

      // METER_BUSY_ACTION
      public MeterActionEventIDs Payload_MeterActionEventID;
      /// <summary>
      /// Decoded as a float from bytes 12–15 and stored widened to double.
      /// </summary>
      public double Payload_MeterActionInstantaneousGPM;

      // SET_FACTORY_COMMAND
      public UInt16 Payload_Factory_Command_ID;
      public int Payload_Factory_Command_ACK;
      public int Payload_Factory_Command_Complete;

      /// <summary>
      /// Read from byte 18, the final byte of every record.
      /// </summary>
      public FTEventRecordIntegrityCode IntegrityCode;

      /// <summary>
      /// Human-readable text built per event kind; all three start empty so unrecognised paths
      /// still yield non-null strings.
      /// </summary>
      public string EventDescriptionMoreInfo;
      public string PayloadDescriptionMoreInfo;
      /// <summary>
      /// Short label of the form "EVENTID" or "EVENTID:detail", e.g. "CONTROLLED_RESET:" followed
      /// by the reset code name.
      /// </summary>
      public string EventSymbolNameChart;

      #endregion

      /// <summary>
      /// Decodes one record: the common header first, then a switch on byte 0 that picks the
      /// payload layout. Every exception inside the try is logged and turns into Valid = false, so
      /// callers must check Valid instead of catching.
      /// </summary>
      public FTEvent(byte[] b, int Index)
      {
         // Method name used only as the source tag in log and message calls.
         string MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

         // The copy is made before the try block, so it happens even when decoding later fails.
         raw = Utilities.ByteArrayCopy(b);
         OriginalIndex = Index;
         Valid = true;
         EventDescriptionMoreInfo = "";
         PayloadDescriptionMoreInfo = "";
         EventSymbolNameChart = "";

         #region Main Processing
         // Header layout shared by all event kinds: 0 event ID, 1 record format, 2–7 timestamp,
         // 8–9 next flow log index, 10–17 payload, 18 integrity code. Enum fields are parsed from
         // the decimal text of the byte, so they match by numeric value, not by name.
         try
         {
            /// There may be an extra byte at the beginning of a full data file data reads
            /// This extra byte wont exist in 19-byte chunks from the flow chart
            /// 
            if (!Enum.TryParse(b[0].ToString(), out EventID))
            {
               LogFile.LogWarning(MethodName, $"Unable to parse EventID: {b[0]} (x{Utilities.ByteToHexForDisplay(b[0])})");
               EventID = FTEventFromID.UNKNOWN_EVENT_ID;
            }
            // The record format is parsed and stored but does not influence which payload layout
            // is used below.
            if (!Enum.TryParse(b[1].ToString(), out RecordFormat))
            {
               LogFile.LogWarning(MethodName, $"Unable to parse RecordFormat: {b[1]} (x{Utilities.ByteToHexForDisplay(b[1])})");
               RecordFormat = FTEventRecordFormat.EVENT_RECORD_FORMAT_UNKNOWN;
            }
            // Six bytes starting at offset 2, with 2000 added to the year byte by the helper, as
            // its name says.
            UTCDateTime = Utilities.SixBytesToDateTime_Add2000ToYear(b, 2);
            FlowLogIndex_Next = Utilities.ByteArrayToUShort(b, 8);
            // The integrity code is parsed before the payload switch, so it is set even for event
            // IDs that reach the default case.
            if (!Enum.TryParse(b[18].ToString(), out IntegrityCode))
            {
               LogFile.LogWarning(MethodName, $"Unable to parse IntegrityCode: {b[18]} (x{Utilities.ByteToHexForDisplay(b[18])})");
               IntegrityCode = FTEventRecordIntegrityCode.EVENT_RECORD_UNKNOWN;
            }

            // Branching on the raw byte with byte-cast enum labels selects the payload layout;
            // each case reads only the offsets it documents and leaves the other payload fields at
            // their defaults.
            switch (b[0])
            {
               // Bytes 10–12 hold version, attempted event ID and attempted record code; the chart
               // label appends the attempted ID, e.g. "NO_EVENT:7" when byte 11 is 7.
               case (byte)FTEventFromID.NO_EVENT:
                  Payload_EventRecordDataBlockVersion = b[10];
                  Payload_EventID = b[11];
                  Payload_EventRecordCode = b[12];
                  EventDescriptionMoreInfo = "Firmware Recorded No Event";
                  PayloadDescriptionMoreInfo = $"Attempted EventID: {b[11]} (x{Utilities.ByteToHexForDisplay(b[11])}), Attempted RecordCode: {b[12]} (x{Utilities.ByteToHexForDisplay(b[12])})";
                  EventSymbolNameChart = $"{EventID}:{b[11]}";
                  break;

               case (byte)FTEventFromID.EVENT_INVALID:
                  Payload_EventRecordDataBlockVersion = b[10];
                  Payload_EventID = b[11];
                  Payload_EventRecordCode = b[12];
                  EventDescriptionMoreInfo = "Firmware Recorded Invalid Event";
                  PayloadDescriptionMoreInfo = $"Attempted EventID: {b[11]} (x{Utilities.ByteToHexForDisplay(b[11])}), Attempted RecordCode: {b[12]} (x{Utilities.ByteToHexForDisplay(b[12])})";
                  EventSymbolNameChart = $"{EventID}:{b[11]}";
                  break;

               case (byte)FTEventFromID.EVENT_LOG_INITIALIZED:
                  // Eight bytes 10–17 read as a double, filling the payload area right up to the
                  // integrity byte.
                  Payload_KFactor_InitializeEvent_andFirmwareUpdate = Utilities.ByteArrayToDouble(b, 10);
                  EventDescriptionMoreInfo = "Event Log Initialized";
                  PayloadDescriptionMoreInfo = $"Initialized Log w/K-Factor: {Utilities.FormatDoubleForExport(Payload_KFactor_InitializeEvent_andFirmwareUpdate, true)}";
                  EventSymbolNameChart = $"{EventID}";
                  break;

               case (byte)FTEventFromID.FIRMWARE_VERSION:
                  /// Shorter versions might be padded beyond their content to their full length
                  /// (if they are within Length but the ASCII chars are not 0x00, skip to the 0x00 chars)
                  Payload_ASCIIFirmwareVersion_Brief = Utilities.ByteArrayUntilNULLToString(Utilities.ByteArraySubarray(b, 10, 8));
                  // The version text comes from bytes 10–17 and stops at the first 0x00 byte, so
                  // "1.2.3" followed by NUL padding gives "1.2.3".
                  EventDescriptionMoreInfo = "Firmware Version";
                  PayloadDescriptionMoreInfo = "ASCII, Brief: " + Payload_ASCIIFirmwareVersion_Brief;
                  EventSymbolNameChart = $"{EventID}:{Payload_ASCIIFirmwareVersion_Brief}";
                  break;

               case (byte)FTEventFromID.FIRMWARE_STARTUP:
                  Payload_EventRecordDataBlockVersion = b[10];
                  // Byte 10 is the block version and bytes 11–16 the powerdown timestamp, using
                  // the same six-byte format as the header.
                  Payload_UTCDateTime_Powerdown = Utilities.SixBytesToDateTime_Add2000ToYear(b, 11);
                  EventDescriptionMoreInfo = "Firmware Startup";
                  // Any year before 2000 selects the "not due to powerdown" text and a bare chart
                  // label; otherwise the label gets a ":POWERDOWN" suffix.
                  if (Payload_UTCDateTime_Powerdown.Year < 2000)
                  {
                     PayloadDescriptionMoreInfo = "RESTART IS NOT DUE TO POWERDOWN";
                     EventSymbolNameChart = $"{EventID}";
                  }
                  else
                  {
                     PayloadDescriptionMoreInfo = $"UTC Powerdown at: {Payload_UTCDateTime_Powerdown}";
                     EventSymbolNameChart = $"{EventID}:POWERDOWN";
                  }
                  break;

               case (byte)FTEventFromID.CONTROLLED_RESET:
                  Payload_EventRecordDataBlockVersion = b[10];
                  // Byte 11 holds the reset code; parse failure substitutes RESET_SOURCE_UNKNOWN,
                  // and that name then appears in both description and chart label.
                  if (!Enum.TryParse(b[11].ToString(), out Payload_ResetCode))
                  {
                     LogFile.LogWarning(MethodName, $"Unable to parse Payload_ResetCode: {b[11]} (x{Utilities.ByteToHexForDisplay(b[11])})");
                     Payload_ResetCode = FTEventResetCode.RESET_SOURCE_UNKNOWN;
                  }

                  EventDescriptionMoreInfo = "Controlled Reset";
                  PayloadDescriptionMoreInfo = $"Reset Code: {Payload_ResetCode}";
                  EventSymbolNameChart = $"{EventID}:{Payload_ResetCode}";
                  break;

               case (byte)FTEventFromID.RTC_CHANGED:
                  Payload_EventRecordDataBlockVersion = b[10];
                  // Bytes 11–16 hold the clock value before the change, while the header timestamp
                  // holds the value after it.
                  Payload_UTCDateTime_PreChange = Utilities.SixBytesToDateTime_Add2000ToYear(b, 11);
                  if (!Enum.TryParse(b[17].ToString(), out Payload_RTCChangeResult))
                  {
                     LogFile.LogWarning(MethodName, $"Unable to parse Payload_RTCChangeResult: {b[17]} (x{Utilities.ByteToHexForDisplay(b[17])})");
                     Payload_RTCChangeResult = FTEventChangeResult.UNKNOWN_ERROR;
                  }

                  EventDescriptionMoreInfo = "RTC Changed";
                  // The timespan is after minus before: a before value of 10:00:00 and an after
                  // value of 10:05:00 give five minutes, and a clock moved backward gives a
                  // negative span.
                  PayloadDescriptionMoreInfo = $"Before: {Payload_UTCDateTime_PreChange}, After: {UTCDateTime}, Timespan: {Utilities.FormatCycleTimeSpan(UTCDateTime.Subtract(Payload_UTCDateTime_PreChange))}";
                  EventSymbolNameChart = $"{EventID}";
                  break;

               case (byte)FTEventFromID.KFACTOR_CHANGED:
                  // Bytes 10–17 hold the K-factor that was in effect before the change.
                  Payload_KFactor_Previous = Utilities.ByteArrayToDouble(b, 10);
                  EventDescriptionMoreInfo = "K-Factor Changed";
                  PayloadDescriptionMoreInfo = $"KFactor for Previous Values: {Payload_KFactor_Previous}";
                  EventSymbolNameChart = $"{EventID}";
                  break;

               case (byte)FTEventFromID.RTC_TIMESTAMP_EXPIRED:
                  Payload_EventRecordDataBlockVersion = b[10];
                  if (!Enum.TryParse(b[11].ToString(), out Payload_BatteryStatus))
                  {
                     LogFile.LogWarning(MethodName, $"Unable to parse Payload_BatteryStatus: {b[11]} (x{Utilities.ByteToHexForDisplay(b[11])})");
                     Payload_BatteryStatus = FTRTCBatteryStatus.RTC_BATTERY_UNKNOWN;
                  }

                  // Two 16-bit counts at bytes 12–13 and 14–15 follow the battery status byte at
                  // 11.
                  Payload_FlowLogOverscaleCountSinceReset = Utilities.ByteArrayToUShort(b, 12);
                  Payload_FlowValuesOverrangeCountSinceReset = Utilities.ByteArrayToUShort(b, 14);
                  EventDescriptionMoreInfo = "RTC Timestamp";
                  PayloadDescriptionMoreInfo = $"RTC Battery Status: {Payload_BatteryStatus}, Overscale Count: {Payload_FlowLogOverscaleCountSinceReset}, Overrange Count: {Payload_FlowValuesOverrangeCountSinceReset}";
                  EventSymbolNameChart = $"{EventID}:{Payload_BatteryStatus}";
                  break;

               case (byte)FTEventFromID.RTC_TIMESTAMP_CHANGED:
                  Payload_EventRecordDataBlockVersion = b[10];
                  // New and previous logging intervals are single bytes (11 and 12), so each lies
                  // in 0–255; the result code follows at byte 13.
                  Payload_LoggingInterval_New = b[11];
                  Payload_LoggingInterval_Previous = b[12];
                  if (!Enum.TryParse(b[13].ToString(), out Payload_RTCTimestampIntervalChangeResult))
                  {
                     LogFile.LogWarning(MethodName, $"Unable to parse Payload_RTCTimestampIntervalChangeResult: {b[13]} (x{Utilities.ByteToHexForDisplay(b[13])})");
                     Payload_RTCTimestampIntervalChangeResult = FTEventChangeResult.UNKNOWN_ERROR;
                  }

                  EventDescriptionMoreInfo = "RTC Timestamp Changed";
                  PayloadDescriptionMoreInfo = $"RTC Timestamp Change Result: {Payload_RTCTimestampIntervalChangeResult}, New Interval: {Payload_LoggingInterval_New}, Old Interval: {Payload_LoggingInterval_Previous}";
                  EventSymbolNameChart = $"{EventID}";
                  break;

               case (byte)FTEventFromID.FLOW_VALUES_OVERSCALE:
                  Payload_EventRecordDataBlockVersion = b[10];
                  // Layout: byte 10 version, bytes 11–12 overscale count, bytes 13–16 a 32-bit
                  // discarded pulse count; byte 17 is not read.
                  Payload_FlowLogOverscaleCountSinceReset = Utilities.ByteArrayToUShort(b, 11);
                  Payload_NormalizedOverscalePulseCountDiscardedSinceReset = Utilities.ByteArrayToUInt(b, 13);
                  EventDescriptionMoreInfo = "Flow Values Overscale";
                  PayloadDescriptionMoreInfo = $"Flow Values Overscale Count: {Payload_FlowLogOverscaleCountSinceReset}, Flow Values Discarded: {Payload_NormalizedOverscalePulseCountDiscardedSinceReset}";
                  EventSymbolNameChart = $"{EventID}";
                  break;

               case (byte)FTEventFromID.METER_BUSY_ACTION:
                  Payload_EventRecordDataBlockVersion = b[10];
                  if (!Enum.TryParse(b[11].ToString(), out Payload_MeterActionEventID))
                  {
                     LogFile.LogWarning(MethodName, $"Unable to parse Payload_MeterActionEventID: {b[11]} (x{Utilities.ByteToHexForDisplay(b[11])})");
                     Payload_MeterActionEventID = MeterActionEventIDs.UNKNOWN_METER_ACTION;
                     EventSymbolNameChart = $"Meter Activity: {Payload_MeterActionEventID} {b[11]} (x{Utilities.ByteToHexForDisplay(b[11])})";
                  }
                  else
                  {
                     EventSymbolNameChart = $"Meter Activity: {Payload_MeterActionEventID}";
                  }

                  // Bytes 12–15 hold a float flow rate that follows the action ID byte at 11.
                  Payload_MeterActionInstantaneousGPM = Utilities.ByteArrayToFloat(b, 12);
                  EventDescriptionMoreInfo = "Meter Activity High";
                  PayloadDescriptionMoreInfo = $"Meter Activity High: {Payload_MeterActionEventID}: {b[11]} (x{Utilities.ByteToHexForDisplay(b[11])}), Flow GPM Equivalent: {Payload_MeterActionInstantaneousGPM}";
                  EventSymbolNameChart = $"{EventID}:{Payload_MeterActionEventID}";
                  break;

               case (byte)FTEventFromID.FLOW_INPUT_OVERRANGE:
                  Payload_EventRecordDataBlockVersion = b[10];
                  // A single 16-bit count at bytes 11–12 after the version byte.
                  Payload_FlowValuesOverrangeCountSinceReset = Utilities.ByteArrayToUShort(b, 11);
                  EventDescriptionMoreInfo = "Flow Input Overrange";
                  PayloadDescriptionMoreInfo = $"Flow Input Overrange Count: {Payload_FlowValuesOverrangeCountSinceReset}";
                  EventSymbolNameChart = $"{EventID}";
                  break;

               case (byte)FTEventFromID.FIRMWARE_UPDATE:
                  // Same double layout as EVENT_LOG_INITIALIZED, stored in the same shared field.
                  Payload_KFactor_InitializeEvent_andFirmwareUpdate = Utilities.ByteArrayToDouble(b, 10);
                  EventDescriptionMoreInfo = "Firmware Update";
                  PayloadDescriptionMoreInfo = $"New Firmware w/K-Factor: {Utilities.FormatDoubleForExport(Payload_KFactor_InitializeEvent_andFirmwareUpdate, true)}";
                  EventSymbolNameChart = $"{EventID}";
                  break;

               case (byte)FTEventFromID.SET_FACTORY_COMMAND:
                  Payload_EventRecordDataBlockVersion = b[10];
                  // Layout: byte 10 version, bytes 11–12 command ID, byte 13 ACK, byte 14 complete
                  // flag.
                  Payload_Factory_Command_ID = Utilities.ByteArrayToUShort(b, 11);
                  Payload_Factory_Command_ACK = b[13];
                  Payload_Factory_Command_Complete = b[14];
                  EventDescriptionMoreInfo = "Set Factory Command";
                  PayloadDescriptionMoreInfo = $"Set Factory Command {Payload_Factory_Command_ID}: ACK:{Payload_Factory_Command_ACK}, Complete: {Payload_Factory_Command_Complete}";
                  EventSymbolNameChart = $"{EventID}";
                  break;

               // Reached for any ID byte without a case above; the whole record is rendered as hex
               // in the payload text and the record stays Valid.
               default:
                  Messages.ShowAndLogMessage($"{MethodName}: Implement EventID Switch() Case for EventID (b[]0]): {b[0]}",
                     MessageBoxButton.OK, MessageBoxImage.Hand);
                  EventDescriptionMoreInfo = $"Unknown Event ID: {b[0]}";
                  PayloadDescriptionMoreInfo = "Unknown: " + Utilities.ByteArrayToHexForDisplay(b);
                  EventSymbolNameChart = EventDescriptionMoreInfo;
                  LogFile.LogWarning(MethodName, EventDescriptionMoreInfo);
                  break;
            }
         }
         catch (Exception e)
         {
            // Only the chunk length goes into the log message; any exception here, such as an
            // index past the end of a short chunk, leaves the record marked invalid.
            string Message = $"Parsing Meter Datalogger Event Log: {b.Length} bytes";
            LogFile.LogError(MethodName, Message, e);
            Valid = false;
         }
         #endregion
      }

      /// <summary>
      /// Multi-line dump of header fields plus the payload fields for this event kind. Exceptions
      /// are logged and whatever text was built so far is returned.
      /// </summary>
      public override string ToString()
      {
         string MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

         StringBuilder sb = new StringBuilder("\n===== Meter Datalogger Event ======\n");
         try
         {
            // The global suppression flag is read on every call, so the output changes as soon as
            // that flag changes.
            if (!Globals.SuppressHexRawOutput)
            {
               sb.Append("Event (Raw Hex Bytes): " + Utilities.ByteArrayToHexForDisplay(raw) + "\n");
            }
            sb.Append($"Valid: {Valid}\n");
            sb.Append($"OriginalIndex: {OriginalIndex}\n");
            sb.Append($"EventID: {EventID}\n");
            sb.Append($"RecordFormat: {RecordFormat}\n");
            sb.Append($"UTCDateTime: {UTCDateTime}\n");
            sb.Append($"FlowLogIndex_Next: {FlowLogIndex_Next}\n");
            sb.Append($"IntegrityCode: {IntegrityCode}\n");

            // Branches on the parsed EventID rather than the raw byte, so the payload fields
            // printed follow the enum value stored in the constructor.
            switch (EventID)
            {
               case FTEventFromID.NO_EVENT:
               case FTEventFromID.EVENT_INVALID:
                  sb.Append($"Payload_EventRecordDataBlockVersion: {Payload_EventRecordDataBlockVersion}\n");
                  sb.Append($"Payload_EventID: {Payload_EventID}\n");
                  sb.Append($"Payload_EventRecordCode: {Payload_EventRecordCode}\n");
                  break;

               case FTEventFromID.EVENT_LOG_INITIALIZED:
                  sb.Append($"Payload_KFactor_InitializeEvent_andFirmwareUpdate: {Payload_KFactor_InitializeEvent_andFirmwareUpdate}\n");
                  break;

               case FTEventFromID.FIRMWARE_VERSION:
                  /// Shorter versions might be padded beyond their content to their full length
                  /// (if they are within Length but the ASCII chars are not 0x00, skip to the 0x00 chars)
                  sb.Append("Payload_ASCIIFirmwareVersion_Brief: " + Payload_ASCIIFirmwareVersion_Brief + "\n");
                  // The text printed here is the version already cut at the first NUL by the
                  // constructor.
                  break;

               case FTEventFromID.FIRMWARE_STARTUP:
                  sb.Append($"Payload_EventRecordDataBlockVersion: {Payload_EventRecordDataBlockVersion}\n");
                  sb.Append($"Payload_UTCDateTime_Powerdown: {Payload_UTCDateTime_Powerdown}\n");
                  break;

               case FTEventFromID.CONTROLLED_RESET:
                  sb.Append($"Payload_EventRecordDataBlockVersion: {Payload_EventRecordDataBlockVersion}\n");
                  sb.Append($"Payload_ResetCode: {Payload_ResetCode}\n");
                  break;

               case FTEventFromID.RTC_CHANGED:
                  sb.Append($"Payload_EventRecordDataBlockVersion: {Payload_EventRecordDataBlockVersion}\n");
                  sb.Append($"Payload_UTCDateTime_PreChange: {Payload_UTCDateTime_PreChange}\n");
                  sb.Append($"Payload_RTCChangeResult: {Payload_RTCChangeResult}\n");
                  break;

               case FTEventFromID.KFACTOR_CHANGED:
                  sb.Append($"Payload_KFactor_Previous: {Payload_KFactor_Previous}\n");
                  break;

               case FTEventFromID.RTC_TIMESTAMP_EXPIRED:
                  sb.Append($"Payload_EventRecordDataBlockVersion: {Payload_EventRecordDataBlockVersion}\n");
                  sb.Append($"Payload_BatteryStatus: {Payload_BatteryStatus}\n");
                  sb.Append($"Payload_FlowLogOverscaleCountSinceReset: {Payload_FlowLogOverscaleCountSinceReset}\n");
                  break;

               case FTEventFromID.RTC_TIMESTAMP_CHANGED:
                  sb.Append($"Payload_EventRecordDataBlockVersion: {Payload_EventRecordDataBlockVersion}\n");
                  sb.Append($"Payload_LoggingInterval_New: {Payload_LoggingInterval_New}\n");
                  sb.Append($"Payload_LoggingInterval_Previous: {Payload_LoggingInterval_Previous}\n");
                  sb.Append($"Payload_RTCTimestampIntervalChangeResult: {Payload_RTCTimestampIntervalChangeResult}\n");
                  break;

               case FTEventFromID.FLOW_VALUES_OVERSCALE:
                  sb.Append($"Payload_EventRecordDataBlockVersion: {Payload_EventRecordDataBlockVersion}\n");
                  sb.Append($"Payload_FlowLogOverscaleCountSinceReset: {Payload_FlowLogOverscaleCountSinceReset}\n");
                  sb.Append($"Payload_NormalizedOverscalePulseCountDiscardedSinceReset: {Payload_NormalizedOverscalePulseCountDiscardedSinceReset}\n");
                  break;

               case FTEventFromID.METER_BUSY_ACTION:
                  sb.Append($"Payload_EventRecordDataBlockVersion: {Payload_EventRecordDataBlockVersion}\n");
                  sb.Append($"Payload_MeterActionEventID: {Payload_MeterActionEventID}\n");
                  sb.Append($"Payload_MeterActionInstantaneousGPM: {Payload_MeterActionInstantaneousGPM}\n");
                  break;

               case FTEventFromID.FLOW_INPUT_OVERRANGE:
                  sb.Append($"Payload_EventRecordDataBlockVersion: {Payload_EventRecordDataBlockVersion}\n");
                  sb.Append($"Payload_FlowValuesOverrangeCountSinceReset: {Payload_FlowValuesOverrangeCountSinceReset}\n");
                  break;

               case FTEventFromID.FIRMWARE_UPDATE:
                  sb.Append($"Payload_KFactor_InitializeEvent_andFirmwareUpdate: {Payload_KFactor_InitializeEvent_andFirmwareUpdate}\n");
                  break;

               case FTEventFromID.SET_FACTORY_COMMAND:
                  sb.Append($"Payload_Factory_Command_ID: {Payload_Factory_Command_ID}\n");
                  sb.Append($"Payload_Factory_Command_ACK: {Payload_Factory_Command_ACK}\n");
                  sb.Append($"Payload_Factory_Command_Complete: {Payload_Factory_Command_Complete}\n");
                  break;

               default:
                  // Any EventID without a case above, including UNKNOWN_EVENT_ID, is passed to
                  // Messages.ShowAndLogMessage with an OK button and Hand icon on every call to
                  // ToString.
                  Messages.ShowAndLogMessage($"{MethodName}: Implement EventID Switch() Case for EventID: {EventID}",
                     MessageBoxButton.OK, MessageBoxImage.Hand);
                  break;
            }
         }
         catch (Exception e)
         {
            // Errors are logged and swallowed so the partial dump is still returned.
            string Message = "Overriding ToString()";
            LogFile.LogError(MethodName, Message, e);
         }
         return sb.ToString();
      }
   }

   /// <summary>
   /// Whole event log: a version byte followed by zero or more 19-byte records, decoded in order
   /// into EventList, with summary counts and an initial K-factor.
   /// </summary>
   public class FTEventLog
   {
      /// <summary>
      /// Copy of the complete input, version byte included; ToString reports its length and hex.
      /// </summary>
      public byte[] raw;
      public List<FTEvent> EventList;
      /// <summary>
      /// First input byte; only version 1 is decoded, and any other value leaves EventList empty.
      /// </summary>
      public byte DataBlockVersion;
      /// <summary>
      /// Taken from the last valid EVENT_LOG_INITIALIZED record; after a successful decode a 0.0 is
      /// replaced by 1.0.
      /// </summary>
      public double KFactorInitial;
      /// <summary>
      /// False when the input is null, mis-sized, of an unsupported version, contains any invalid
      /// event, or parsing throws.
      /// </summary>
      public bool Valid;

      #region Event Counts
      /// <summary>
      /// Tallies are incremented only for events whose Valid flag is true; FIRMWARE_STARTUP records
      /// count as restarts.
      /// </summary>
      public int FirmwareRestarts_Count;

      public int MeterBusyActions_Count;

      public int RTCChanged_Count;

      public int KFactorChanges_Count;

      public int FlowValuesOverscale_Count;

      public int FlowInputOverrange_Count;

      public int RTCTimeStampExpired_Count;
      #endregion

      /// <summary>
      /// Validates the framing, builds one FTEvent per 19-byte chunk and tallies event kinds.
      /// Decoding keeps going past invalid events, so EventList holds every chunk even when Valid
      /// ends up false.
      /// </summary>
      public FTEventLog(byte[] b)
      {
         string MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
         raw = Utilities.ByteArrayCopy(b);
         KFactorInitial = 0.0;
         Valid = true;
         DataBlockVersion = 0;
         EventList = new List<FTEvent>();
         FirmwareRestarts_Count = 0;
         MeterBusyActions_Count = 0;
         RTCChanged_Count = 0;
         KFactorChanges_Count = 0;
         FlowValuesOverscale_Count = 0;
         FlowInputOverrange_Count = 0;
         RTCTimeStampExpired_Count = 0;

         #region Main Processing
         try
         {
            // The null case returns from inside the try, so the catch below never sees a null
            // array.
            if (b == null)
            {
               LogFile.LogErrorNoException(MethodName, "Event Log is Invalid: Source byte[] = NULL; Cannot Continue..");
               Valid = false;
               return;
            }

            // Read before the length check, so an empty array throws here and the catch marks the
            // log invalid.
            DataBlockVersion = b[0];
            // Excluding the version byte, the rest must be a whole number of records: 58 bytes
            // pass (57 = 3 × 19), 60 bytes fail with remainder 2.
            if (((b.Length - 1) % 19) != 0)
            {
               LogFile.LogWarning(MethodName, $"Event Log is Invalid: Number of bytes in Meter Datalogger EventLog (removing DBV) is NOT DIVISIBLE by 19 (bytes/event): {b.Length}!!!");
               Valid = false;
            }
            else if (DataBlockVersion != 1)
            {
               LogFile.LogWarning(MethodName, $"Event Log is Invalid: Meter Datalogger Event Log has Unsupported Data Block Version: {Utilities.ByteToHexForDisplay(DataBlockVersion)}, Cannot Continue..");
               Valid = false;
            }
            else
            {
               // Used only for the progress text; a 1-byte input gives 0 events, an empty list,
               // and later the missing K-factor warning.
               int TotalEvents = ((b.Length - 1) / 19);
               /// Remove first byte (block version), accounted for above
               for (int i = 0; (i * 19) < (b.Length - 1); i++)
               {
                  // Event i covers bytes 1 + 19*i through 19 + 19*i; for i = 2 that is bytes
                  // 39–57.
                  FTEvent oEvent = new FTEvent(Utilities.ByteArraySubarray(b, 1 + (i * 19), 19), i);
                  EventList.Add(oEvent);
                  // Progress text is updated on events 0, 5, 10 and so on, each followed by a call
                  // to Utilities.Wait(1.0).
                  if ((i % 5) == 0)
                  {
                     Globals.StatusAppendText = $"; Event {i}/{TotalEvents}";
                     Utilities.Wait(1.0);
                  }
                  // Invalid events are not tallied but are still kept in EventList.
                  if (oEvent.Valid)
                  {
                     switch (oEvent.EventID)
                     {
                        case FTEventFromID.EVENT_LOG_INITIALIZED:
                           // A later EVENT_LOG_INITIALIZED record overwrites an earlier one, so
                           // the last one in the log wins.
                           KFactorInitial = oEvent.Payload_KFactor_InitializeEvent_andFirmwareUpdate;
                           break;
                        case FTEventFromID.FIRMWARE_STARTUP:
                           FirmwareRestarts_Count++;
                           break;
                        case FTEventFromID.METER_BUSY_ACTION:
                           MeterBusyActions_Count++;
                           break;
                        case FTEventFromID.RTC_CHANGED:
                           RTCChanged_Count++;
                           break;
                        case FTEventFromID.KFACTOR_CHANGED:
                           KFactorChanges_Count++;
                           break;
                        case FTEventFromID.FLOW_VALUES_OVERSCALE:
                           FlowValuesOverscale_Count++;
                           break;
                        case FTEventFromID.FLOW_INPUT_OVERRANGE:
                           FlowInputOverrange_Count++;
                           break;
                        case FTEventFromID.RTC_TIMESTAMP_EXPIRED:
                           RTCTimeStampExpired_Count++;
                           break;
                     }
                  }
                  else
                  {
                     // The error text embeds the event's full ToString dump; the loop still
                     // continues with the next chunk despite the wording of the message.
                     Globals.FileOpen_Errors.Add($"Event Log is Invalid: Meter Datalogger Event Log Event #{i} is Invalid: {oEvent}, Cannot Continue..");
                     LogFile.LogWarning(MethodName, Globals.FileOpen_Errors.Last());
                     Valid = false;
                  }
               }

               // Final progress text, reached only when framing and version checks passed.
               Globals.StatusAppendText = $"; Events complete";
               Utilities.Wait(1.0);

               #region Post-Processing
               // An exact 0.0 covers both a log with no EVENT_LOG_INITIALIZED record and one that
               // recorded a zero K-factor.
               if (KFactorInitial == 0.0)
               {
                  Globals.FileOpen_Errors.Add($"Event Log May Be Invalid: Meter Datalogger Event Log Has No Initial KFactor: KFactorInitial = {KFactorInitial}");
                  LogFile.LogWarning(MethodName, Globals.FileOpen_Errors.Last());
                  // Substituting 1.0 gives later users a non-zero factor while the warning records
                  // that it was not read from the log.
                  KFactorInitial = 1.0;
                  LogFile.LogWarning(MethodName, $"Setting KFactor to 1.000");
               }
               #endregion
            }
         }
         catch (Exception e)
         {
            // b cannot be null here, so reading its length for the message does not throw.
            string Message = $"Parsing Meter Datalogger Event Log: {b.Length} bytes";
            LogFile.LogError(MethodName, Message, e);
            Valid = false;
         }
         #endregion
      }

      /// <summary>
      /// Summary dump of validity, version, input length and the event counts; individual events
      /// are not included.
      /// </summary>
      public override string ToString()
      {
         string MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

         StringBuilder sb = new StringBuilder("\n===== Meter Datalogger Event Log =====\n");
         try
         {
            // A null raw array gets a short two-line report and an early return before any field
            // that depends on it is read.
            if (raw == null)
            {
               sb.Append("byte[] = NULL, cannot continue\n");
               sb.Append($"Valid: {Valid}\n");
               return sb.ToString();
            }

            if (!Globals.SuppressHexRawOutput)
            {
               sb.Append("Event Log (Raw Hex Bytes): " + Utilities.ByteArrayToHexForDisplay(raw) + "\n");
            }
            sb.Append($"Valid: {Valid}\n");
            sb.Append("DataBlockVersion: " + Utilities.ByteToHexForDisplay(DataBlockVersion) + "\n");
            // Length includes the version byte, so a log of 3 events reports 58.
            sb.Append($"Length of Original Byte[]: {raw.Length}\n");
            sb.Append($"FirmwareRestarts_Count: {FirmwareRestarts_Count}\n");
            sb.Append($"MeterBusyActions_Count: {MeterBusyActions_Count}\n");
            sb.Append($"RTCChanged_Count: {RTCChanged_Count}\n");
            sb.Append($"KFactorChanges_Count: {KFactorChanges_Count}\n");
            sb.Append($"FlowValuesOverscale_Count: {FlowValuesOverscale_Count}\n");
            sb.Append($"FlowInputOverrange_Count: {FlowInputOverrange_Count}\n");
            sb.Append($"RTCTimeStampExpired_Count: {RTCTimeStampExpired_Count}\n");

         }
         catch (Exception e)
         {
            string Message = "Overriding ToString()";
            LogFile.LogError(MethodName, Message, e);
         }
         return sb.ToString();
      }
   }
}
