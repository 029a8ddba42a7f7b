/*
 * Static entry points for building ESC/POS byte commands. Each call creates a fresh
 * MPosEscPosCmdBuilderHelper and returns its bytes, so no state carries over between calls.
 */
namespace Plugin.TalroVik.Abstractions
{
    /// <summary>
    /// MPosEscPosCmdBuilder class
    /// Provide the methods to create ESC/POS commands used for MPOS printers.
    /// </summary>
    public class MPosEscPosCmdBuilder
    {
        public static byte[] getSecurityCode()
        {
            return new MPosEscPosCmdBuilderHelper().getSecurityCode();
        }

        public static byte[] getPrint1DBarcodeCmd(string data, int symbology, int width, int height, int alignment, int textPosition)
        {
            return new MPosEscPosCmdBuilderHelper().getPrint1DBarcodeCmd(data, symbology, width, height, alignment, textPosition);
        }

        /// <summary>
        /// Takes the text as bytes, not as a string.
        /// </summary>
        public static byte[] getPrintTextCmd(byte[] data, MPosFontAttribute attribute)
        {
            return new MPosEscPosCmdBuilderHelper().getPrintTextCmd(data, attribute);
        }
    }
}
