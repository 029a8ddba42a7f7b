using System;

namespace Plugin.TalroVik.Abstractions
{
    /// <summary>
    /// Font Attribute class.
    /// Populate this class and call method in MPosEscPosCmdBuilder.getPrintTextCmd(byte[] data, MPosFontAttribute attribute) to print text
    /// </summary>
    public class MPosFontAttribute
    {
        /// <summary>
        /// The defaults give font A at the base width and height with no underline, bold, colour or
        /// reverse.
        /// </summary>
        public MPosFontAttribute()
        {
            FontType = MPosFontType.MPOS_FONT_TYPE_A;
            Width = MPosFontSizeWidth.MPOS_FONT_SIZE_WIDTH_0;
            Height = MPosFontSizeHeight.MPOS_FONT_SIZE_HEIGHT_0;
            Underline = MPosFontUnderline.MPOS_FONT_UNDERLINE_NONE;
            Alignment = MPosAlignment.MPOS_ALIGNMENT_DEFAULT;
            Bold = false;
            Color = false;
            Reverse = false;
            // CodePage is a plain int, so it holds the enum value cast to int, and any other
            // number can be set too.
            CodePage = (int)MPosCodePage.MPOS_PAGE_WPC1252;
        }
        public MPosFontType FontType { get; set; }
        public MPosFontSizeWidth Width { get; set; }
        public MPosFontSizeHeight Height { get; set; }
        public MPosFontUnderline Underline { get; set; }
        public MPosAlignment Alignment { get; set; }
        public Boolean Bold { get; set; }
        public Boolean Color { get; set; }
        public Boolean Reverse { get; set; }
        /// <summary>
        /// Refer 'SDK Worksheet v0.3.2' for details
        /// </summary>
        public int CodePage { get; set; }
    }
}
