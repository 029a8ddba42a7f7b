/*
 * Declares the contracts that the device controllers, the device lookup and the shared socket
 * connection expose. Every controller interface extends MPosControllerDevices, so each one selects
 * an interface and a command mode, opens and closes its service, sends raw bytes through directIO,
 * and raises dataEvent and statusUpdateEvent. The printer and MPosControllerBCD add their own
 * commands; most of the other devices add only getOccuredData for pulling received bytes.
 * Controller calls return int results, which MPosResult names, and getters that produce text or
 * numbers hand them to a callback instead. IMPosConnection is the layer underneath: it writes
 * bytes tagged with a device id, reads replies, and notifies subscribers through paired add and
 * remove methods.
 */
using System.Collections.ObjectModel;

namespace Plugin.TalroVik.Abstractions
{
    /// <summary>
    /// What every device controller offers.
    /// </summary>
    public interface MPosControllerDevices
    {
        int selectInterface(int interfaceType, string address);
        int selectCommandMode(int commandMode);
        /// <summary>
        /// The overload below also takes a deviceId, the same kind of int id that
        /// IMPosConnection.writeAsync tags outgoing data with.
        /// </summary>
        Task<int> openService(uint timeout);
        Task<int> openService(int deviceId, uint timeout);
        /// <summary>
        /// closeTimeout defaults to 0 here, while the connection's closeAsync timeout defaults to
        /// 3.
        /// </summary>
        Task<int> closeService(uint closeTimeout = 0);
        bool isOpen();
        /// <summary>
        /// MPosTransactionMode names 0 OUT and 1 IN, and the connection carries a matching
        /// _TransactionModeInOut flag.
        /// </summary>
        Task<int> setTransaction(int transactionMode);
        Task<int> directIO(byte[] data);
        event Action<byte[]> dataEvent;
        /// <summary>
        /// The uint has the underlying type of MPosStatusUpdateEvent and MPosPrinterStatus, so it
        /// can be compared with or masked by either enum.
        /// </summary>
        event Action<uint> statusUpdateEvent;
    }

    public interface MPosControllerPrinter : MPosControllerDevices
    {
        Task<int> printText(string data, MPosFontAttribute attribute);
        Task<int> printText(byte[] data, MPosFontAttribute attribute);
        Task<int> print1DBarcode(string data, int symbology, int width, int height, int alignment, int textPosition);
        Task<int> printQRCode(string data, int model, int alignment, int moduleSize, int eccLevel);
        Task<int> printPDF417(string data, int symbology, int alignment, int columnNumber, int rowNumber, int moduleWidth, int moduleHeight, int eccLevel);
        Task<int> printDataMatrix(string data, int alignment, int moduleSize);
        Task<int> printLine(int x1, int y1, int x2, int y2, int thickness);
        Task<int> printBox(int x1, int y1, int x2, int y2, int thickness);
        Task<int> setPDFLicenseKey(string key);
        Task<int> printPdfFile(string filePath, int startPage, int endPage, int width, int alignment, int threshold, int ditheringType, int compressType);
        Task<int> cutPaper(bool feed, bool fullCut);
        Task<int> openDrawer(int pinNumber, int onTimePulse, int offTimePulse);
        Task<int> asbEnable(bool enable);
        /// <summary>
        /// Returns the status itself rather than a result code; read against MPosPrinterStatus,
        /// 0x0005 means cover closed and paper empty.
        /// </summary>
        Task<uint> checkPrinterStatus();
        Task<uint> checkBattStatus();
        /// <summary>
        /// The Task's int is the result code; the model name itself arrives through modelDelegate,
        /// and the four getters below deliver their values the same way.
        /// </summary>
        Task<int> getModelName(Action<string> modelDelegate);
        Task<int> getFirmwareVersion(Action<string> versionDelegate);
        Task<int> getCodePageName(Action<string> cpNameDelegate);
        Task<int> getPrintBufferSize(Action<int> bufferSizeDelegate);
        Task<int> clearPrintBuffer(Action<int> clearBufferResultDelegate);
        Task<int> setCharacterset(int characterset);
        /// <summary>
        /// Unlike setCharacterset, this setter and the page-mode area, direction and position
        /// setters below return int directly, not a Task.
        /// </summary>
        int setTextEncoding(int textEncoding);
        Task<int> setInternationalCharacterset(int internationalCharacterset);
        Task<int> setPagemode(int pageMode);
        int setPagemodePrintArea(int x, int y, int width, int height);
        int setPagemodeDirection(int direction);
        int setPagemodePosition(int x, int y);
    }

    public interface MPosControllerBCD : MPosControllerDevices
    {
        /// <summary>
        /// codePage and internationalCharacterSet are plain ints; MPosCodePage and MPosICS name
        /// such values.
        /// </summary>
        Task<int> displayString(string data, int codePage, int internationalCharacterSet, int line);
        /// <summary>
        /// platformImage is typed object, so any image type compiles here; storeImageFile takes a
        /// file path instead.
        /// </summary>
        Task<int> storeImage(object platformImage, int width, int imageNumber);
        Task<int> storeImageFile(string filePath, int width, int imageNumber);
        Task<int> displayImage(int imageNumber, int xPos, int yPos);
        Task<int> clearImage(int imageNumber);
        Task<int> showCursor(int cursor);
        Task<int> clearScreen();
        /// <summary>
        /// Hands back the bytes the device has sent, not a result code.
        /// </summary>
        Task<byte[]> getOccuredData();
    }

    public interface MPosControllerScanner : MPosControllerDevices
    {
        Task<byte[]> getOccuredData();
    }

    public interface MPosControllerUSBSerial : MPosControllerDevices
    {
        Task<byte[]> getOccuredData();
    }

    public interface MPosControllerMSR : MPosControllerDevices
    {
        Task<byte[]> getOccuredData();
    }

    public interface MPosControllerNFC : MPosControllerDevices
    {
        Task<byte[]> getOccuredData();
    }

    public interface MPosControllerRFID : MPosControllerDevices
    {
        Task<byte[]> getOccuredData();
    }

    public interface MPosControllerScale : MPosControllerDevices
    {
        Task<byte[]> getOccuredData();
    }

    public interface MPosControllerDallasKey : MPosControllerDevices
    {
    }

    public interface MPosControllerHID : MPosControllerDevices
    {
    }

    /// <summary>
    /// Device lookup over the network and Bluetooth.
    /// </summary>
    public interface MposLookup
    {
        /// <summary>
        /// interfaceType picks which list to refresh; the lists are read afterwards with the
        /// getters below and are not returned here.
        /// </summary>
        Task<int> refreshDevicesList(int interfaceType, int timeout = 3);
        ObservableCollection<MposConnectionInformation> getDeviceList(int interfaceType);
        ObservableCollection<MposConnectionInformation> getBluetoothDevicesList();
        ObservableCollection<MposConnectionInformation> getEthernetDeviceList();
        ObservableCollection<MposConnectionInformation> getWifiDevicesList();
        Task<int> requestPairing(string printerName, string pinCode, int timeout = 5);
    }

    /// <summary>
    /// The socket connection that the controllers share.
    /// </summary>
    public interface IMPosConnection
    {
        /// <summary>
        /// These properties hold state that the controllers share through one connection: the
        /// command mode, the connection info, and the page-mode and transaction flags.
        /// </summary>
        MPosCommandMode _CommandMode { get; set; }
        string _ConnectionInfo { get; set; }
        bool _PageModeInOut { get; set; }
        bool _TransactionModeInOut { get; set; }
        bool isConnected();
        Task<bool> openAsync(MPosDeviceType deviceType, uint timeout = 3);
        Task<bool> closeAsync(uint timeout = 3);
        Task<byte[]> readAsync(uint timeoutInmilliseconds = 3000);
        /// <summary>
        /// deviceId routes the data, and storeData and addHeader both default to true. This timeout
        /// is in milliseconds, while the openAsync and closeAsync timeouts default to 3.
        /// </summary>
        Task<int> writeAsync(int deviceId, byte[] data, bool storeData = true, bool addHeader = true, uint timeoutInmilliseconds = 3000);
        int[] getAllDeviceId();
        /// <summary>
        /// deviceType is an object that defaults to null here, while isAvailableDeviceId requires
        /// one.
        /// </summary>
        Task<int> getLowestDeviceId(uint timeout = 1500, object deviceType = null);
        Task<bool> isAvailableDeviceId(object deviceType, uint deviceId, uint timeout = 1000);
        /// <summary>
        /// Each add method has a remove counterpart that takes the same delegate type.
        /// </summary>
        void addDataReadEvent(Action<int, byte[]> dataDelegate);
        void removeDataReadEvent(Action<int, byte[]> dataDelegate);
        void addDisconnectedEvent(Action disconnectedDelegate);
        void removeDisconnectedEvent(Action disconnectedDelegate);
        void addConnectedEvent(Action connectedDelegate);
        void removeConnectedEvent(Action connectedDelegate);
        void addStatusUpdateEvent(Action<int, byte[]> statusDelegate);
        void removeStatusUpdateEvent(Action<int, byte[]> statusDelegate);
        void addDeviceListUpdateEvent(Action<int[]> devListDelegate);
        void removeDeviceListUpdateEvent(Action<int[]> devListDelegate);
        void setBufferStored(byte[] data, bool addHeader = true);
        byte[] getBufferStored();
        Task<int> clearBufferStored(int deviceId);
    }
}
