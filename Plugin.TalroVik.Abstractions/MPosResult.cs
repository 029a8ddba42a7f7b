/*
 * Constant tables that the controllers share: int result codes, the ESC/POS command bytes they
 * send, and a channel number. Zero means success under three names, failures start at 1000, and 1
 * reports an already open service.
 */
namespace Plugin.TalroVik.Abstractions
{
    /// <summary>
    /// Result codes of the controller and lookup calls.
    /// </summary>
    public static class MPosResult
    {
        public const int MPOS_SUCCESS = 0;
        public const int SUCCESS = 0;
        public const int MPOS_OK = 0;
        /// <summary>
        /// MPOS_ALREADY_OPEN is 1, neither 0 nor a failure in the 1000 range, so a caller that
        /// tests only for MPOS_SUCCESS treats an already open service as a failure.
        /// </summary>
        public const int MPOS_ALREADY_OPEN = 1;
        public const int MPOS_FAIL = 1000;
        public const int MPOS_FAIL_FAILURE = 1000;
        public const int MPOS_FAIL_STANDARD_ERROR = 1000;
        public const int MPOS_FAIL_ILLEGAL = 1001;
        public const int MPOS_FAIL_NO_OPEN = 1002;
        public const int MPOS_FAIL_NO_SUPPORT = 1003;
        /// <summary>
        /// Several failures have two or three names on one number, as 1003 does here, so compare
        /// values rather than names.
        /// </summary>
        public const int MPOS_NO_SUPPORT = 1003;
        public const int MPOS_FAIL_INVALID_PARAMETER = 1004;
        public const int MPOS_INVALID_PARAMETER = 1004;
        public const int MPOS_FAIL_WRITE = 1005;
        public const int MPOS_FAIL_OPEN = 1006;
        public const int MPOS_FAIL_NO_EXIST = 1007;
        public const int MPOS_FAIL_HARDWARE_ERROR = 1008;
        public const int MPOS_FAIL_SETTING_ERROR = 1009;
        public const int MPOS_FAIL_UNAUTHORIZED = 1010;
        public const int MPOS_FAIL_INVALID_DEVICE = 1011;
        public const int MPOS_FAIL_INVALID_TEXT_ENCODING = 1012;
    }

    /// <summary>
    /// ESC/POS command bytes.
    /// </summary>
    public static class MPosCmd
    {
        /// <summary>
        /// CMND_KEYW, CMND_PRINTID1 and CMND_PRINTID2 hold the 08 7E 52 bytes that
        /// BgateDeviceReadMode describes.
        /// </summary>
        public const byte CMND_KEYW = 0x08;
        public const byte CMND_ESC = 0x1B;
        public const byte CMND_GS = 0x1D;
        public const byte CMND_ID = 0x49;
        public const byte CMND_CUT_PAPER = 0x56;
        public const byte CMND_OPEN_DRAWER = 0x70;
        /// <summary>
        /// CMND_ENABLE_ASB and CMND_ASB_ENABLE are the same 0x61 byte.
        /// </summary>
        public const byte CMND_ENABLE_ASB = 0x61;
        public const byte CMND_ASB_ENABLE = 0x61;
        public const byte CMND_ASB_DEFAULT = 0x0F;
        public const byte CMND_PRINTID1 = 0x7E;
        public const byte CMND_PRINTID2 = 0x52;
        public const byte ID_FIRMWARE_VERSION = 0x41;
        public const byte ID_DEVICE_NAME = 0x43;
        public const byte ID_CODEPAGE_NAME = 0x45;
    }

    public static class MPosChannel
    {
        /// <summary>
        /// Data that carries no device id (direct mode) reaches every device.
        /// </summary>
        public const int CHANNEL_BGATE_ALL = -1;
    }
}
