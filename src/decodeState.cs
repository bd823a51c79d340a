/*
 * Names the successive steps of a framed packet decoder, SOH through ETX.
 */
namespace velvitra
{
    public enum decodeState
    {
        SOH,
        SOHINV,
        TYPE,
        PL,
        PACKETNO1,
        PACKETNO0,
        PAYLOAD,
        CRC3,
        CRC2,
        CRC1,
        CRC0,
        ETX
    };
}
