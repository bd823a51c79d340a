using System;

namespace velvitra
{
    public enum COMMAND
    {
        None,
        SendFirmware,
        SendConfig,
        SetOutputs,
        RestartDevice,
        SetDefaultHomeServer
    }

    public enum PINSTATUS
    {
        deletePin = 0,
        readPin = 1,
        newPin = 2,
    }

    public delegate void DelegateCommandComplete(bool result, String text);
    public delegate void DelegateDebugPrintout(String str, bool upgradeStopped);
    public delegate void DelegatFirmwareSendFileProgress(int currentFile, int filecount, UPDATESTAE state);
    public delegate void DelegatFirmwareUpdatePrintout(String str);
    public delegate void DelegateDeviceStatusChanged(gsedevice device);
    public delegate void DelegateShowMessageBox(String content, String text);

    public enum UPDATESTAE
    {
        Error,
        Done,
        SendingFiles,
        Updating
    }
    /// <summary>
    /// Separate from decodeState: PL comes before TYPE here and there are no packet-number states,
    /// so values do not carry over between the two enums.
    /// </summary>
    public enum dState  // data state machine
    {   
        SOH,            // Wait for SOH
        SOHINV,         // Wait for SOH inverted
        PL,             // Get PL
        TYPE,           // Get TYPE
        PAYLOAD,
        CRC3,           // Get CRC bytes
        CRC2,           // Get CRC bytes
        CRC1,           // Get CRC bytes
        CRC0,           // Get CRC bytes
        ETX             // Wait for ETX 
    };
}
