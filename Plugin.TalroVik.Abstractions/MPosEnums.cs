/*
 * Numeric constants for the controller and connection calls: interface and command modes, device
 * types, status bits, result and alignment codes, font and barcode settings, page and transaction
 * modes, international character sets and code pages. Many enums give one value several names,
 * which C# allows. Any of those names parses and compares equal to its aliases, but ToString on
 * such a value may print any one of them, so compare values, not names. Several values are
 * argument bytes of ESC/POS commands, so changing a number changes what the printer receives.
 */
namespace Plugin.TalroVik.Abstractions
{
    /// <summary>
    /// Interface types. Several names of one interface share its value.
    /// </summary>
    public enum MPosInterfaceType
    {
        /// <summary>
        /// TYPE_UNKNOWN and None are both 0, which is also the default of an unset
        /// MPosInterfaceType field.
        /// </summary>
        TYPE_UNKNOWN = 0,
        None = 0,
        SerialNumber = 1,
        MPOS_INTERFACE_USB = 2,
        INTERFACE_TYPE_USB = 2,
        TYPE_ETHERNET = 3,
        IF_TYPE_USB = 3,
        TYPE_WIFI = 4,
        IF_TYPE_TCPIP = 4,
        TYPE_BLUETOOTH_RFCOMM = 5,
        IF_TYPE_BLUETOOTH = 5,
        MPOS_INTERFACE_BLUETOOTH = 5,
        MPOS_INTERFACE_BLE = 6,
        MPOS_BLUETOOTH_LE = 6,
        MPOS_INTERFACE_BGATE = 7,
    }

    /// <summary>
    /// Command modes: direct (0) or through the B-gateway (1).
    /// </summary>
    public enum MPosCommandMode
    {
        /// <summary>
        /// Every name except STAR_IMPACT is 1, so a check against any of those names matches the
        /// same mode.
        /// </summary>
        STAR_IMPACT = 0,
        BGATEWAY = 1,
        BGATE = 1,
        MODE_BGATE = 1,
        MODE_01_BGATE_MODE_ENABLE = 1,
        MPOSCOMMANDMODE_SLAVE = 1,
        MPOS_STP103_MODE = 1,
        MPOS_CM_POS_COMMAND = 1,
        TUNNEL_MODE = 1,
    }

    public enum MPosDeviceType
    {
        /// <summary>
        /// openAsync takes this type. Its values run from 0 to 10 with no gaps, and they are
        /// separate from MPosInterfaceType.
        /// </summary>
        TYPE_PRINTER = 0,
        TYPE_LABEL_PRINTER = 1,
        TYPE_BCD = 2,
        TYPE_SCANNER = 3,
        TYPE_USB_SERIAL = 4,
        TYPE_MSR = 5,
        TYPE_NFC = 6,
        TYPE_RFID = 7,
        TYPE_SCALE = 8,
        TYPE_DALLAS_KEY = 9,
        TYPE_HID = 10,
    }

    /// <summary>
    /// Read mode of a device behind the B-gateway (the byte after the id in 08 7E 52 id mode).
    /// </summary>
    public enum BgateDeviceReadMode
    {
        /// <summary>
        /// Every name here is 0x01, so the enum supplies one mode byte however it is spelled.
        /// </summary>
        MPOS_BGATE_DEVICE_READ_MODE_ON = 0x01,
        BGATE_DEVICE_FULL_READ_MODE = 0x01,
        DEV_READ_MODE_SAME_SRC_ONLY = 0x01,
        MODE_SINGLE = 0x01,
        MPOS_BGATE_DEVICE_READ_MODE_SBC = 0x01,
    }

    public enum BgateMultiConnectionPage
    {
        END = 0x00,
        START = 0x01,
    }

    /// <summary>
    /// Online / offline state that the controllers report through statusUpdateEvent.
    /// </summary>
    public enum MPosStatusUpdateEvent : uint
    {
        /// <summary>
        /// 0x08 is the same bit as MPosPrinterStatus.MPOS_STATUS_OFFLINE. A value that holds other
        /// bits too, such as 0x09, matches no name here, so test it with (s &amp; 0x08) != 0.
        /// </summary>
        MPOS_STATUS_ONLINE = 0x00,
        STS_IDLE = 0x00,
        MPOS_STS_DEVICE_ON_LINE = 0x00,
        BGATE_DEVICE_ONLINE = 0x00,
        MPOS_STATUS_OFFLINE = 0x08,
        STS_OFFLINE = 0x08,
        MPOS_STS_DEVICE_OFF_LINE = 0x08,
        BGATE_DEVICE_OFFLINE = 0x08,
    }

    /// <summary>
    /// Bits combine: 0x0081 means cover closed and battery low; test a single bit with HasFlag or a
    /// mask.
    /// </summary>
    [Flags]
    public enum MPosPrinterStatus : uint
    {
        MPOS_STATUS_COVER_CLOSE = 0x0001,
        MPOS_STATUS_PAPER_PRESENT_NEAR_END = 0x0002,
        MPOS_STATUS_PAPER_EMPTY = 0x0004,
        MPOS_STATUS_OFFLINE = 0x0008,
        MPOS_STATUS_CASH_DRAWER_1_OPEN = 0x0010,
        MPOS_STATUS_CASH_DRAWER_2_OPEN = 0x0020,
        MPOS_STATUS_OVERHEAT = 0x0040,
        MPOS_STATUS_BATT_LOW = 0x0080,
        MPOS_STATUS_BATT_MIDDLE = 0x0100,
        MPOS_STATUS_NEED_BATT_REPLACE = 0x0200,
    }

    public enum MPosErrorCode
    {
        /// <summary>
        /// ERR_FAILURE and ERR_NOT_PERMISSION equal MPosResult.MPOS_FAIL (1000) and
        /// MPOS_FAIL_UNAUTHORIZED (1010), so either type can be compared with the int results.
        /// </summary>
        SUCCESS = 0,
        ERR_FAILURE = 1000,
        ERR_NOT_PERMISSION = 1010,
    }

    public enum MPosAlignment
    {
        /// <summary>
        /// DEFAULT is -1, outside the 0 to 2 range that the three real alignments use.
        /// </summary>
        MPOS_ALIGNMENT_DEFAULT = -1,
        MPOS_ALIGNMENT_LEFT = 0,
        MPOS_AL_LEFT = 0,
        Left = 0,
        MPOS_ALIGNMENT_CENTER = 1,
        MPOS_AL_CENTER = 1,
        Center = 1,
        MPOS_ALIGNMENT_RIGHT = 2,
        MPOS_AL_RIGHT = 2,
        Right = 2,
    }

    public enum MPosFontType
    {
        MPOS_FONT_TYPE_A = 0,
        MPOS_FT_FONT_A = 0,
        MPOS_FONT_TYPE_B = 1,
        MPOS_FT_FONT_B = 1,
        MPOS_FONT_TYPE_C = 2,
        MPOS_FT_FONT_C = 2,
    }

    /// <summary>
    /// Character width: the high nibble of GS ! n.
    /// </summary>
    public enum MPosFontSizeWidth
    {
        /// <summary>
        /// Width and height fill different nibbles, so OR them into one GS ! byte: WIDTH_2 (0x20) |
        /// HEIGHT_1 (0x01) gives 0x21.
        /// </summary>
        MPOS_FONT_SIZE_WIDTH_0 = 0x00,
        MPOS_FONT_SIZE_WIDTH_1 = 0x10,
        MPOS_FONT_SIZE_WIDTH_2 = 0x20,
        MPOS_FONT_SIZE_WIDTH_3 = 0x30,
        MPOS_FONT_SIZE_WIDTH_4 = 0x40,
        MPOS_FONT_SIZE_WIDTH_5 = 0x50,
        MPOS_FONT_SIZE_WIDTH_6 = 0x60,
        MPOS_FONT_SIZE_WIDTH_7 = 0x70,
    }

    /// <summary>
    /// Character height: the low nibble of GS ! n.
    /// </summary>
    public enum MPosFontSizeHeight
    {
        /// <summary>
        /// Heights use only bits 0 to 2, so the values 0 to 7 never spill into the width nibble.
        /// </summary>
        MPOS_FONT_SIZE_HEIGHT_0 = 0x00,
        MPOS_FONT_SIZE_HEIGHT_1 = 0x01,
        MPOS_FONT_SIZE_HEIGHT_2 = 0x02,
        MPOS_FONT_SIZE_HEIGHT_3 = 0x03,
        MPOS_FONT_SIZE_HEIGHT_4 = 0x04,
        MPOS_FONT_SIZE_HEIGHT_5 = 0x05,
        MPOS_FONT_SIZE_HEIGHT_6 = 0x06,
        MPOS_FONT_SIZE_HEIGHT_7 = 0x07,
    }

    public enum MPosFontUnderline
    {
        /// <summary>
        /// Values 1 and 2 each have a numbered name and a thin or thick name.
        /// </summary>
        MPOS_FONT_UNDERLINE_NONE = 0,
        MPOS_FONT_UNDERLINE_1 = 1,
        MPOS_FU_THIN = 1,
        MPOS_FONT_UNDERLINE_2 = 2,
        MPOS_FU_THICK = 2,
    }

    /// <summary>
    /// 1D symbologies; the printer accepts 101 - 104 and 106 - 110.
    /// </summary>
    public enum MPos1dCodeType
    {
        /// <summary>
        /// There is no 105 and nothing above 110; any other int passed as symbology to
        /// print1DBarcode has no name here.
        /// </summary>
        MPOS_BARCODE_UPCA = 101,
        MPOS_BARCODE_UPCE = 102,
        MPOS_BARCODE_JAN8 = 103,
        MPOS_BARCODE_JAN13 = 104,
        MPOS_BARCODE_ITF = 106,
        MPOS_BARCODE_CODABAR = 107,
        MPOS_BARCODE_CODE39 = 108,
        MPOS_BARCODE_CODE93 = 109,
        MPOS_BARCODE_CODE128 = 110,
    }

    /// <summary>
    /// HRI position: the n of GS H n.
    /// </summary>
    public enum MPosBarcodeTextPosition
    {
        /// <summary>
        /// The four values cover every combination of above and below: BOTH (3) is ABOVE (1) plus
        /// BELOW (2).
        /// </summary>
        NO_PRINT = 0,
        ABOVE = 1,
        BELOW = 2,
        BOTH = 3,
    }

    public enum MPos2dCodeType
    {
        /// <summary>
        /// Values 1 and 2 carry QR model names and 10 and 11 carry PDF417 names, so the two groups
        /// never overlap.
        /// </summary>
        Model1 = 1,
        Model2 = 2,
        PDF417_Standard = 10,
        PDF417_Truncated = 11,
    }

    public enum MPosQRCodeECCLevel
    {
        /// <summary>
        /// QR levels run from 0 to 3 while MPosPDF417ECCLevel runs from 0 to 8, so the eccLevel
        /// ranges of printQRCode and printPDF417 differ.
        /// </summary>
        L = 0,
        M = 1,
        Q = 2,
        H = 3,
    }

    public enum MPosPDF417ECCLevel
    {
        PDF417_ECC_0 = 0,
        PDF417_ECC_1 = 1,
        PDF417_ECC_2 = 2,
        PDF417_ECC_3 = 3,
        PDF417_ECC_4 = 4,
        PDF417_ECC_5 = 5,
        PDF417_ECC_6 = 6,
        PDF417_ECC_7 = 7,
        PDF417_ECC_8 = 8,
    }

    /// <summary>
    /// Print direction in page mode: the n of ESC T n.
    /// </summary>
    public enum MPosPageModeDirection
    {
        /// <summary>
        /// Value n rotates by n times 90 degrees, so ROTATE_270 is 3.
        /// </summary>
        MPOS_PMD_NORMAL = 0,
        MPOS_PMD_ROTATE_90 = 1,
        MPOS_PMD_ROTATE_180 = 2,
        MPOS_PMD_ROTATE_270 = 3,
    }

    public enum MPosPageMode
    {
        /// <summary>
        /// OUT is 0 and IN is 1, both here and in MPosTransactionMode.
        /// </summary>
        MPOS_PAGE_MODE_OUT = 0,
        MPOS_PAGE_MODE_IN = 1,
    }

    public enum MPosTransactionMode
    {
        MPOS_TRANSACTION_OUT = 0,
        MPOS_TRANSACTION_IN = 1,
    }

    /// <summary>
    /// International character set: the n of ESC R n.
    /// </summary>
    public enum MPosICS
    {
        /// <summary>
        /// Values 13 to 15 have no name, so an int in that range is none of these sets.
        /// </summary>
        USA = 0,
        France = 1,
        Germany = 2,
        UnitedKingdom = 3,
        Denmark = 4,
        Sweden = 5,
        Italy = 6,
        Spain1 = 7,
        Japan = 8,
        Norway = 9,
        Denmark2 = 10,
        Spain2 = 11,
        LATIN_AMERICA = 12,
        Netherlands = 16,
        Portugal = 17,
        Belgium = 18,
        Germany2 = 19,
    }

    /// <summary>
    /// Code pages. Values are .NET code page numbers; pages that .NET does not know take numbers from 3000 up.
    /// Names of one page (printer, display and command-builder names) share its value.
    /// </summary>
    public enum MPosCodePage
    {
        /// <summary>
        /// MPosVietnamEncoder switches on 3103 (VISCII) and 3102 (TCVN capitals) by value, so every
        /// alias of those numbers takes the same branch.
        /// </summary>
        MPOS_CODEPAGE_CP437 = 437,
        MPOS_PAGE_PC437 = 437,
        CODE_PAGE_USA = 437,
        /// <summary>
        /// 932 is also MPosEastAsiaCodePage.MPOS_CODEPAGE_SHIFTJIS, so the two enums compare equal
        /// at this value once cast to int.
        /// </summary>
        MPOS_CODEPAGE_KATAKANA = 932,
        CODE_PAGE_JAPAN = 932,
        MPOS_CODEPAGE_CP850 = 850,
        MPOS_PAGE_PC850 = 850,
        CODE_PAGE_DOS_LATIN_1 = 850,
        MPOS_CODEPAGE_CP860 = 860,
        MPOS_PAGE_PC860 = 860,
        CODE_PAGE_PORTUGUES = 860,
        MPOS_CODEPAGE_CP863 = 863,
        MPOS_PAGE_PC863 = 863,
        CODE_PAGE_CANADA = 863,
        MPOS_CODEPAGE_CP865 = 865,
        MPOS_PAGE_PC865 = 865,
        CODE_PAGE_NORDIC = 865,
        MPOS_CODEPAGE_WPC1252 = 1252,
        MPOS_PAGE_WPC1252 = 1252,
        MPOS_CODEPAGE_CP866 = 866,
        MPOS_PAGE_PC866 = 866,
        CODE_PAGE_CYRILLIC = 866,
        MPOS_CODEPAGE_CP852 = 852,
        MPOS_PAGE_PC852 = 852,
        CODE_PAGE_LATIN_2 = 852,
        MPOS_CODEPAGE_CP858 = 858,
        MPOS_PAGE_PC858 = 858,
        CODE_PAGE_LATIN_1 = 858,
        MPOS_CODEPAGE_CP862 = 862,
        MPOS_PAGE_PC862 = 862,
        CODE_PAGE_LATIN_HEBREW = 862,
        MPOS_CODEPAGE_CP864 = 864,
        MPOS_PAGE_PC864 = 864,
        MPOS_CP_PC864_ARABIC = 864,
        CODE_PAGE_LATIN_ARABIC = 864,
        MPOS_CODEPAGE_THAI42 = 874,
        MPOS_CODEPAGE_WPC1253 = 1253,
        MPOS_PAGE_WPC1253 = 1253,
        CODE_PAGE_LATIN_GREEK = 1253,
        MPOS_CODEPAGE_WPC1254 = 1254,
        MPOS_PAGE_WPC1254 = 1254,
        CODE_PAGE_TURKISH = 1254,
        MPOS_CODEPAGE_WPC1257 = 1257,
        MPOS_PAGE_WPC1257 = 1257,
        CODE_PAGE_WINDOWS_BALTIC_RIM = 1257,
        MPOS_CODEPAGE_FARSI = 3001,
        MPOS_CP_MULTILINGUAL = 3001,
        CODE_PAGE_FARSI_ISIR = 3001,
        MPOS_CODEPAGE_FARSI_II = 3002,
        MPOS_CP_MULTILINGUAL_V2 = 3002,
        CODE_PAGE_FARSI_DIES = 3002,
        /// <summary>
        /// MPOS_CP_FARSI is 720, not one of the 3001 or 3002 Farsi names, so a test for Farsi by
        /// name must cover both groups.
        /// </summary>
        MPOS_PAGE_PC720 = 720,
        MPOS_CP_FARSI = 720,
        MPOS_PAGE_PC1125 = 1125,
        MPOS_CODEPAGE_WPC1251 = 1251,
        MPOS_PAGE_WPC1251 = 1251,
        MPOS_CODEPAGE_CP737 = 737,
        MPOS_PAGE_PC737 = 737,
        CODE_PAGE_GREEK_A = 737,
        MPOS_CODEPAGE_CP775 = 775,
        MPOS_PAGE_PC775 = 775,
        CODE_PAGE_BALTIC = 775,
        /// <summary>
        /// The Thai pages use 3211 to 3218; 3217 carries the TIS17 name and the plain Thai name,
        /// and the Thai 42 page is 874.
        /// </summary>
        MPOS_CODEPAGE_THAI14 = 3214,
        MPOS_CP_THAI_CC14 = 3214,
        MPOS_CODEPAGE_WPC1255 = 1255,
        MPOS_PAGE_WPC1255 = 1255,
        CODE_PAGE_LATIN_HEBREW_ISRAEL = 1255,
        MPOS_CODEPAGE_THAI11 = 3211,
        MPOS_CP_THAI_CC11 = 3211,
        MPOS_PAGE_TIS11 = 3211,
        MPOS_CODEPAGE_THAI18 = 3218,
        MPOS_CP_THAI_CC18 = 3218,
        MPOS_PAGE_TIS18 = 3218,
        MPOS_CODEPAGE_THAI16 = 3216,
        MPOS_CP_THAI_CC16 = 3216,
        MPOS_PAGE_TIS17 = 3217,
        MPOS_CP_THAI = 3217,
        MPOS_CODEPAGE_CP855 = 855,
        MPOS_PAGE_PC855 = 855,
        CODE_PAGE_CYRILLIC_MAZED_CYRILLIC_LATIN = 855,
        /// <summary>
        /// 3355 and 3357 are separate pages from 855 and 857, not aliases of them.
        /// </summary>
        MPOS_PAGE_PC855_RUSSIAN = 3355,
        MPOS_CODEPAGE_CP857 = 857,
        MPOS_PAGE_PC857 = 857,
        CODE_PAGE_CYRILLIC_TURKISH_MAZED_LATIN = 857,
        MPOS_PAGE_PC857_TURKISH = 3357,
        MPOS_CODEPAGE_CP928 = 928,
        MPOS_PAGE_PC928 = 928,
        MPOS_CP_GREEK = 928,
        CODE_PAGE_GREEK_B = 928,
        MPOS_CODEPAGE_WPC1256 = 1256,
        MPOS_PAGE_WPC1256 = 1256,
        CODE_PAGE_ARABIC = 1256,
        MPOS_CODEPAGE_WPC1258 = 1258,
        MPOS_PAGE_WPC1258 = 1258,
        CODE_PAGE_WINDOWS_1258 = 1258,
        MPOS_CODEPAGE_WPC1250 = 1250,
        MPOS_PAGE_WPC1250 = 1250,
        CODE_PAGE_WINDOWS_1250 = 1250,
        /// <summary>
        /// 28605 is the largest value in this enum.
        /// </summary>
        MPOS_CODEPAGE_LATIN9 = 28605,
        MPOS_PAGE_ISO885915 = 28605,
        CODE_PAGE_ISSO8859_15 = 28605,
        MPOS_PAGE_PC861 = 861,
        MPOS_PAGE_PC774 = 774,
        MPOS_PAGE_PC853 = 853,
        /// <summary>
        /// MPosVietnamEncoder serves 3101 to 3103; 3101 takes that encoder's default branch.
        /// </summary>
        MPOS_CODEPAGE_TCVN = 3101,
        MPOS_CP_VIETNAM_TCVN3 = 3101,
        CODE_PAGE_VIETNAM_ISIR = 3101,
        MPOS_CODEPAGE_TCVN_CAPTIAL = 3102,
        MPOS_CP_VIETNAM_TCVN3_CAPITAL = 3102,
        CODE_PAGE_VIETNAM_DIES = 3102,
        MPOS_CODEPAGE_VISCII = 3103,
        MPOS_CP_VIETNAM = 3103,
        CODE_PAGE_VIETNAM = 3103,
    }

    public enum MPosEastAsiaCodePage
    {
        /// <summary>
        /// The double-byte East Asian pages live in their own enum; only 932 also appears in
        /// MPosCodePage.
        /// </summary>
        MPOS_CODEPAGE_SHIFTJIS = 932,
        MPOS_CODEPAGE_GB2312 = 936,
        MPOS_CODEPAGE_KSC5601 = 949,
        MPOS_CODEPAGE_BIG5 = 950,
    }

    public enum MPosUnicodeCodePage
    {
        /// <summary>
        /// 65001 is the standard code page number for UTF-8.
        /// </summary>
        MPOS_CODEPAGE_UTF8 = 65001,
    }
}
