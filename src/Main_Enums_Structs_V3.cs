/*
 * Declares enums and two byte structs shared across the program for window state, device commands,
 * device and meter types, event records and response parsing. Most enums count up by one from
 * their first member, but several start below zero or take explicit values, so unknown or default
 * cases get fixed numbers.
 */
namespace FlowInspector3
{
    /// <summary>
    /// UNKNOWN is -2, so BUSY is -1 and LOADING is 0, which means a default MainWindowState is
    /// LOADING, not UNKNOWN.
    /// </summary>
    public enum MainWindowState
    {
        UNKNOWN = -2,
        BUSY,
        LOADING,
        NO_FILE_OPEN,
        FILE_OPEN,
        SERIAL_COMMANDS,
        SHUTDOWN,
        DISPLAY_CHILD_WINDOW,
    }

    public enum ApplicationMeterActions
    {
        DOWNLOAD_DATA,
        SETUP_LOGGING,
    }

    public enum CheckUpdateApplications
    {
        Unknown = -1,
        FlowInspector3,
        UPGradeSM,
    }

    /// <summary>
    /// Numbering starts at -2, so NONE is -1 and the first real command,
    /// AG_MAIN_GET_TRANSMITTER_FIRMWARE_VERSION, is 0. Inserting a member shifts every later value.
    /// </summary>
    public enum DeviceCommands
    {
        UNKNOWN = -2,
        NONE,
        AG_MAIN_GET_TRANSMITTER_FIRMWARE_VERSION,
        AG_MAIN_GET_SENSOR_SERIAL_NUMBER,
        AG_MAIN_GET_SENSOR_MODEL_NUMBER,
        AG_MAIN_ENABLE_LEFT_OPTO_STREAMING,
        AG_MAIN_ENABLE_RIGHT_OPTO_STREAMING,
        AG_MAIN_DISABLE_OPTO_STREAMING,
        AG_V2_DATA_GET_METER_SETTINGS,
        AG_V2_DATA_SET_METER_SETTINGS,
        AG_V2_DATA_GET_FLOWDATA_LOG,
        FT_DATA_SET_RESET_PROCESSOR,
        FT_DATA_SET_ERASE_EEPROM,
        FT_DATA_GET_FIRMWARE_VERSION,
        FT_DATA_GET_METER_SETTINGS,
        FT_DATA_GET_RTC_TIMESTAMP_INTERVAL,
        FT_DATA_GET_RTC_UTC,
        FT_DATA_SET_RTC_TIMESTAMP_INTERVAL,
        FT_DATA_SET_RTC_UTC,
        FT_DATA_SET_METER_SETTINGS,
        FT_DATA_SET_CLEAR_EVENT_LOG,
        FT_DATA_GET_FLOWDATA_LOG,
        FT_DATA_GET_EVENT_LOG,
    }

    public enum DeviceTypes
    {
        UNKNOWN = 0,
        AG_MAIN,
        AG_V2_DATA,
        AG_NEW_DATA,
        FT_DATA,
    }

    public enum EventType
    {
        Inserted,
        Removed,
    }

    public enum ExistingFilesToView
    {
        FLOWINSPECTOR_25_HELP,
        FLOWINSPECTOR_27_HELP,
        FLOWINSPECTOR_30_HELP,
    }

    public enum FTEventChangeResult
    {
        CHANGE_SUCCESSFUL,
        UNKNOWN_ERROR,
    }

    /// <summary>
    /// UNKNOWN_EVENT_ID is -1 and NO_EVENT is 0, so later events count from 1; for example,
    /// FIRMWARE_VERSION is 3.
    /// </summary>
    public enum FTEventFromID
    {
        UNKNOWN_EVENT_ID = -1,
        NO_EVENT,
        EVENT_INVALID,
        EVENT_LOG_INITIALIZED,
        FIRMWARE_VERSION,
        FIRMWARE_STARTUP,
        CONTROLLED_RESET,
        RTC_CHANGED,
        KFACTOR_CHANGED,
        RTC_TIMESTAMP_EXPIRED,
        RTC_TIMESTAMP_CHANGED,
        FLOW_VALUES_OVERSCALE,
        METER_BUSY_ACTION,
        FLOW_INPUT_OVERRANGE,
        FIRMWARE_UPDATE,
        SET_FACTORY_COMMAND,
    }

    public enum FTEventRecordFormat
    {
        EVENT_RECORD_FORMAT_DATA_BLOCK_VERSION_1,
        EVENT_RECORD_FORMAT_UNKNOWN,
    }

    /// <summary>
    /// EVENT_RECORD_OK is 0xAA (170) and EVENT_RECORD_ERROR is 0x88 (136). Casting any other
    /// nonzero byte gives an unnamed value, while 0 gives EVENT_RECORD_UNKNOWN.
    /// </summary>
    public enum FTEventRecordIntegrityCode
    {
        EVENT_RECORD_UNKNOWN = 0,
        EVENT_RECORD_OK = 0xAA,
        EVENT_RECORD_ERROR = 0x88,
    }

    public enum FTEventResetCode
    {
        RESET_SOURCE_UNKNOWN,
        RESET_FROM_SERIAL_PORT,
    }

    /// <summary>
    /// UNKNOWN is -1, so the four acknowledgement types are 0 to 3 in the order listed.
    /// </summary>
    public enum FTMessageType
    {
        UNKNOWN = -1,
        COMMAND_CHECKSUM_ACK_AND_COMPLETE,
        COMMAND_ACK_AND_COMPLETE,
        COMMAND_ACK,
        COMMAND_ACK_AND_RESPONSE_CHECKSUM,
    }

    public enum FTRTCBatteryStatus
    {
        RTC_BATTERY_UNKNOWN = -1,
        RTC_BATTERY_OK,
        RTC_BATTERY_LOW,
    }

    /// <summary>
    /// Holds a date and time as six private bytes, year first and second last.
    /// </summary>
    public struct FTRTCUTCDateTime
    {
        private byte Year;
        private byte Month;
        private byte Day;
        private byte Hour;
        private byte Minute;
        private byte Second;
    }

    public struct FTRTCUTCStatus
    {
        private FTRTCUTCDateTime RTCDateTimeBytes;
        private byte RTCBatteryStatus;
    }

    /// <summary>
    /// UNINITIALIZED is 0 and the default. Members count up by one, so COMPLETE is 11 and
    /// WAIT_FOR_COMPLETE_STX and WAIT_FOR_COMPLETE_ETX are 12 and 13.
    /// </summary>
    public enum FTResponseState
    {
        UNINITIALIZED = 0,
        IDLE,
        BAD_BYTE_RECEIVED,
        TIMEOUT,
        WAIT_FOR_ACK_STX,
        WAIT_FOR_ACK_ETX,
        WAIT_FOR_COMMAND_ECHO,
        WAIT_FOR_LENGTH,
        WAIT_FOR_DATABLOCK_VERSION,
        WAIT_FOR_DATA,
        WAIT_FOR_CHECKSUM,
        COMPLETE,
        WAIT_FOR_COMPLETE_STX,
        WAIT_FOR_COMPLETE_ETX,
    }

    public enum FTSetupToDisplay
    {
        SETUP_DATALOGGING,
        SETUP_RTC,
    }

    public enum FileExportFormat
    {
        UNKNOWN = 0,
        PDF,
        TXT,
        CSV,
    }

    public enum FileType
    {
        APPLICATION_LOG_FILE,
        APPLICATION_INI_FILE,
    }

    public enum KeyHiveSmall
    {
        ClassesRoot,
        CurrentUser,
        LocalMachine,
    }

    /// <summary>
    /// Values are explicit and not contiguous; for example, READ_FLOW_LOG is 35 and DISPLAY_MENU is
    /// 128, so casting an unlisted number gives an unnamed value.
    /// </summary>
    public enum MeterActionEventIDs
    {
        UNKNOWN_METER_ACTION = 0,
        READ_FLOW_LOG = 35,
        READ_EVENT_LOG = 37,
        DISPLAY_MENU = 128,
        METER_WAKEUP = 129,
        METER_SLEEP = 130,
        EXIT_MENU = 131,
        PRODUCTION_PORT_BUSY = 132,
    }

    /// <summary>
    /// UNKNOWN is 0, and the meter types follow as 1 to 7, from AG_V2 to FT450_V3.
    /// </summary>
    public enum MeterTypeFromIDUshort
    {
        UNKNOWN = 0,
        AG_V2,
        FT_V2,
        AG90_V3,
        AG3000_V3,
        FT430_V3,
        FT440_V3,
        FT450_V3,
    }

    public enum SettingsTabSelected
    {
        UNITS,
        GRAPH,
        DATA,
        DEBUG,
        COMMUNICATIONS,
    }
}
