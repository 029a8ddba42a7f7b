/*
 * Assigns byte values to three named device identifiers used elsewhere.
 */
namespace Plugin.TalroVik.Abstractions
{
    public enum BgateDeviceId
    {
        COMMAND = 0x00,
        LOCAL_PRINTER = 0x0A,
        PNP_COMMAND = 0xFF,
    }
}
