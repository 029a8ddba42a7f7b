/*
 * Static helpers convert a string to a byte array by building a new Vietnamese or Farsi encoder on
 * each call and passing it the text and code page.
 */
namespace Plugin.TalroVik.Abstractions
{
    public class MPosCharacterEncoder
    {
        public static byte[] getVietnamEncodingData(string data, MPosCodePage CodePage = MPosCodePage.MPOS_CODEPAGE_TCVN)
        {
            return new MPosVietnamEncoder().getVietnamEncodingData(data, CodePage);

        }

        /// <summary>
        /// When no code page is given, Farsi text defaults to MPOS_CODEPAGE_FARSI_II, as Vietnamese
        /// defaults to TCVN above.
        /// </summary>
        public static byte[] getFarsiEncodingData(string data, MPosCodePage CodePage = MPosCodePage.MPOS_CODEPAGE_FARSI_II)
        {
            return new MPosFarsiEncoder().getFarsiEncodingData(data, CodePage);

        }
    }
}
