using System.Text;

namespace Plugin.TalroVik.Abstractions
{
    /// <summary>
    /// Farsi text to the printer's Farsi code page (Iran System encoding): each letter takes the form
    /// that its neighbours call for, and the line is turned into the order a left-to-right printer prints.
    /// Latin digits and ASCII pass through in their own order; characters the chart lacks become '?'.
    /// </summary>
    class MPosFarsiEncoder
    {
        // letter: isolated, final, initial, medial
        static readonly Dictionary<char, byte[]> Forms = new Dictionary<char, byte[]>
        {
            { '\u0627', new byte[] { 0x90, 0x91, 0x90, 0x91 } }, // alef
            { '\u0622', new byte[] { 0x8D, 0x8D, 0x8D, 0x8D } }, // alef madda
            { '\u0621', new byte[] { 0x8F, 0x8F, 0x8F, 0x8F } }, // hamza
            { '\u0626', new byte[] { 0x8E, 0x8E, 0x8E, 0x8E } }, // yeh hamza
            { '\u0628', new byte[] { 0x92, 0x92, 0x93, 0x93 } }, // beh
            { '\u067E', new byte[] { 0x94, 0x94, 0x95, 0x95 } }, // peh
            { '\u062A', new byte[] { 0x96, 0x96, 0x97, 0x97 } }, // teh
            { '\u062B', new byte[] { 0x98, 0x98, 0x99, 0x99 } }, // theh
            { '\u062C', new byte[] { 0x9A, 0x9A, 0x9B, 0x9B } }, // jeem
            { '\u0686', new byte[] { 0x9C, 0x9C, 0x9D, 0x9D } }, // tcheh
            { '\u062D', new byte[] { 0x9E, 0x9E, 0x9F, 0x9F } }, // hah
            { '\u062E', new byte[] { 0xA0, 0xA0, 0xA1, 0xA1 } }, // khah
            { '\u062F', new byte[] { 0xA2, 0xA2, 0xA2, 0xA2 } }, // dal
            { '\u0630', new byte[] { 0xA3, 0xA3, 0xA3, 0xA3 } }, // thal
            { '\u0631', new byte[] { 0xA4, 0xA4, 0xA4, 0xA4 } }, // reh
            { '\u0632', new byte[] { 0xA5, 0xA5, 0xA5, 0xA5 } }, // zain
            { '\u0698', new byte[] { 0xA6, 0xA6, 0xA6, 0xA6 } }, // jeh
            { '\u0633', new byte[] { 0xA7, 0xA7, 0xA8, 0xA8 } }, // seen
            { '\u0634', new byte[] { 0xA9, 0xA9, 0xAA, 0xAA } }, // sheen
            { '\u0635', new byte[] { 0xAB, 0xAB, 0xAC, 0xAC } }, // sad
            { '\u0636', new byte[] { 0xAD, 0xAD, 0xAE, 0xAE } }, // dad
            { '\u0637', new byte[] { 0xAF, 0xAF, 0xAF, 0xAF } }, // tah
            { '\u0638', new byte[] { 0xE0, 0xE0, 0xE0, 0xE0 } }, // zah
            { '\u0639', new byte[] { 0xE1, 0xE2, 0xE4, 0xE3 } }, // ain
            { '\u063A', new byte[] { 0xE5, 0xE6, 0xE8, 0xE7 } }, // ghain
            { '\u0641', new byte[] { 0xE9, 0xE9, 0xEA, 0xEA } }, // feh
            { '\u0642', new byte[] { 0xEB, 0xEB, 0xEC, 0xEC } }, // qaf
            { '\u06A9', new byte[] { 0xED, 0xED, 0xEE, 0xEE } }, // keheh
            { '\u0643', new byte[] { 0xED, 0xED, 0xEE, 0xEE } }, // kaf
            { '\u06AF', new byte[] { 0xEF, 0xEF, 0xF0, 0xF0 } }, // gaf
            { '\u0644', new byte[] { 0xF1, 0xF1, 0xF3, 0xF3 } }, // lam
            { '\u0645', new byte[] { 0xF4, 0xF4, 0xF5, 0xF5 } }, // meem
            { '\u0646', new byte[] { 0xF6, 0xF6, 0xF7, 0xF7 } }, // noon
            { '\u0648', new byte[] { 0xF8, 0xF8, 0xF8, 0xF8 } }, // waw
            { '\u0647', new byte[] { 0xF9, 0xF9, 0xFB, 0xFA } }, // heh
            { '\u06CC', new byte[] { 0xFD, 0xFC, 0xFE, 0xFE } }, // farsi yeh
            { '\u064A', new byte[] { 0xFD, 0xFC, 0xFE, 0xFE } }, // yeh
            { '\u0640', new byte[] { 0x8B, 0x8B, 0x8B, 0x8B } }, // tatweel
        };

        // letters that join to the letter after them
        const string DualJoining = "\u0626\u0628\u067E\u062A\u062B\u062C\u0686\u062D\u062E\u0633\u0634\u0635\u0636\u0637\u0638\u0639\u063A\u0641\u0642\u06A9\u0643\u06AF\u0644\u0645\u0646\u0647\u06CC\u064A\u0640";

        /// <summary>
        /// Lam followed by alef prints as this one ligature byte, so the alef is not encoded on its
        /// own.
        /// </summary>
        const byte LamAlef = 0xF2;

        /// <summary>
        /// Returns null for null input and an empty array for an empty string.
        /// </summary>
        public byte[] getFarsiEncodingData(string data, MPosCodePage codePage)
        {
            if (data == null)
            {
                return null;
            }

            // a line break stays where it is; each line is put in print order on its own
            int lineBreak = data.IndexOfAny(new[] { '\r', '\n' });
            if (lineBreak >= 0)
            {
                // Splits at the first break only and recurses on the rest, so "a\r\nb" becomes a,
                // '\r', the empty line, '\n', b. Each break byte keeps its place.
                return getFarsiEncodingData(data.Substring(0, lineBreak), codePage).Append((byte)data[lineBreak]).Concat(getFarsiEncodingData(data.Substring(lineBreak + 1), codePage)).ToArray();
            }

            // glyphs in reading order; runs of ASCII and digits, with the spaces between them, stay together
            var runs = new List<List<byte>>();
            bool lastWasLtr = false;
            for (int i = 0; i < data.Length; i++)
            {
                char ch = data[i];
                byte[] glyph = null;
                bool ltr = false;

                if (ch < 0x80)
                {
                    glyph = new byte[] { (byte)ch };
                    // spaces between left-to-right words stay in their run, so the words keep their order
                    int next = i + 1;
                    while (next < data.Length && data[next] == ' ') next++;
                    // A space is left-to-right only if it follows a left-to-right glyph and the
                    // next non-space character is ASCII or a digit. So "12 34" stays one run,
                    // while a trailing space, or one before a Farsi letter, becomes a run of its
                    // own.
                    ltr = ch != ' ' || lastWasLtr && next < data.Length && (data[next] < 0x80 || char.IsDigit(data[next]));
                }
                else if (ch >= '\u06F0' && ch <= '\u06F9' || ch >= '\u0660' && ch <= '\u0669')
                {
                    glyph = new byte[] { (byte)(0x80 + (ch >= '\u06F0' ? ch - '\u06F0' : ch - '\u0660')) };
                    ltr = true;
                }
                else if (ch == '\u060C') glyph = new byte[] { 0x8A };
                else if (ch == '\u061F') glyph = new byte[] { 0x8C };
                else if (ch == '\u0644' && i + 1 < data.Length && data[i + 1] == '\u0627')
                {
                    glyph = new byte[] { LamAlef };
                    // Skips the alef already printed in the ligature.
                    i++;
                }
                else if (Forms.TryGetValue(ch, out byte[] forms))
                {
                    // Index 0 is isolated, 1 final, 2 initial and 3 medial. The previous letter
                    // must join forward, but the next only has to be a letter in Forms. For
                    // example, beh between two meems takes medial 0x93.
                    bool joinsPrevious = i > 0 && DualJoining.IndexOf(data[i - 1]) >= 0;
                    bool joinsNext = DualJoining.IndexOf(ch) >= 0 && i + 1 < data.Length && Forms.ContainsKey(data[i + 1]);
                    glyph = new byte[] { forms[joinsPrevious ? (joinsNext ? 3 : 1) : (joinsNext ? 2 : 0)] };
                }
                else
                {
                    glyph = new byte[] { (byte)'?' };
                }

                // Each right-to-left glyph is a run of its own, while consecutive left-to-right
                // glyphs extend the last run.
                if (ltr && lastWasLtr)
                {
                    runs[runs.Count - 1].AddRange(glyph);
                }
                else
                {
                    runs.Add(new List<byte>(glyph));
                }
                lastWasLtr = ltr;
            }

            // Reversing runs, not bytes, puts Farsi glyphs right to left while numbers and Latin
            // words still read forwards. "ب 12" gives runs [beh][space][12] and is sent as "12",
            // space, beh.
            runs.Reverse();
            return runs.SelectMany(x => x).ToArray();
        }
    }
}
