/*
 * Maps each character of a string to one byte of the chosen Vietnamese chart. The string is first
 * put in NFC, so a letter typed as a base plus combining marks becomes the single precomposed
 * character that the charts list. ASCII is copied as it is. Every other character is found by its
 * position in a table string, and its byte is the table's start byte plus that position.
 */
using System.Text;

namespace Plugin.TalroVik.Abstractions
{
    /// <summary>
    /// Vietnamese text to the printer's Vietnamese code pages: TCVN3 (VN3), TCVN3 capitals and VISCII.
    /// Characters that the chart lacks become '?'.
    /// </summary>
    class MPosVietnamEncoder
    {
        // TCVN 5712 (VN3), bytes 0xA0 - 0xFF
        const string Tcvn3High = "\u00a0\u0102\u00c2\u00ca\u00d4\u01a0\u01af\u0110\u0103\u00e2\u00ea\u00f4\u01a1\u01b0\u0111\u1eb0\u0300\u0309\u0303\u0301\u0323\u00e0\u1ea3\u00e3\u00e1\u1ea1\u1eb2\u1eb1\u1eb3\u1eb5\u1eaf\u1eb4\u1eae\u1ea6\u1ea8\u1eaa\u1ea4\u1ec0\u1eb7\u1ea7\u1ea9\u1eab\u1ea5\u1ead\u00e8\u1ec2\u1ebb\u1ebd\u00e9\u1eb9\u1ec1\u1ec3\u1ec5\u1ebf\u1ec7\u00ec\u1ec9\u1ec4\u1ebe\u1ed2\u0129\u00ed\u1ecb\u00f2\u1ed4\u1ecf\u00f5\u00f3\u1ecd\u1ed3\u1ed5\u1ed7\u1ed1\u1ed9\u1edd\u1edf\u1ee1\u1edb\u1ee3\u00f9\u1ed6\u1ee7\u0169\u00fa\u1ee5\u1eeb\u1eed\u1eef\u1ee9\u1ef1\u1ef3\u1ef7\u1ef9\u00fd\u1ef5\u1ed0";

        // VISCII, bytes 0x80 - 0xFF; six letters also stand in the control range
        const string VisciiHigh = "\u1ea0\u1eae\u1eb0\u1eb6\u1ea4\u1ea6\u1ea8\u1eac\u1ebc\u1eb8\u1ebe\u1ec0\u1ec2\u1ec4\u1ec6\u1ed0\u1ed2\u1ed4\u1ed6\u1ed8\u1ee2\u1eda\u1edc\u1ede\u1eca\u1ece\u1ecc\u1ec8\u1ee6\u0168\u1ee4\u1ef2\u00d5\u1eaf\u1eb1\u1eb7\u1ea5\u1ea7\u1ea9\u1ead\u1ebd\u1eb9\u1ebf\u1ec1\u1ec3\u1ec5\u1ec7\u1ed1\u1ed3\u1ed5\u1ed7\u1ee0\u01a0\u1ed9\u1edd\u1edf\u1ecb\u1ef0\u1ee8\u1eea\u1eec\u01a1\u1edb\u01af\u00c0\u00c1\u00c2\u00c3\u1ea2\u0102\u1eb3\u1eb5\u00c8\u00c9\u00ca\u1eba\u00cc\u00cd\u0128\u1ef3\u0110\u1ee9\u00d2\u00d3\u00d4\u1ea1\u1ef7\u1eeb\u1eed\u00d9\u00da\u1ef9\u1ef5\u00dd\u1ee1\u01b0\u00e0\u00e1\u00e2\u00e3\u1ea3\u0103\u1eef\u1eab\u00e8\u00e9\u00ea\u1ebb\u00ec\u00ed\u0129\u1ec9\u0111\u1ef1\u00f2\u00f3\u00f4\u00f5\u1ecf\u1ecd\u1ee5\u00f9\u00fa\u0169\u1ee7\u00fd\u1ee3\u1eee";
        /// <summary>
        /// Checked first because these six letters sit in the control range, below any byte that
        /// VisciiHigh can produce (0x80 and up).
        /// </summary>
        static readonly Dictionary<char, byte> VisciiLow = new Dictionary<char, byte>
        {
            { '\u1eb2', 0x02 }, { '\u1eb4', 0x05 }, { '\u1eaa', 0x06 }, { '\u1ef6', 0x14 }, { '\u1ef8', 0x19 }, { '\u1ef4', 0x1E },
        };

        public byte[] getVietnamEncodingData(string data, MPosCodePage codePage)
        {
            // A null string gives null rather than an empty array.
            if (data == null)
            {
                return null;
            }

            var result = new List<byte>();
            // For example, 'e' followed by U+0301 becomes the single character U+00E9, which both
            // the VISCII and the VN3 tables contain; without NFC the mark would be looked up on
            // its own.
            foreach (char ch in data.Normalize(NormalizationForm.FormC))
            {
                // Any char below 0x80 goes out as its own value, control characters included.
                if (ch < 0x80)
                {
                    result.Add((byte)ch);
                    continue;
                }

                int index;
                switch (codePage)
                {
                    // A case label matches by value, so CODE_PAGE_VIETNAM and MPOS_CP_VIETNAM,
                    // which are also 3103, land here too.
                    case MPosCodePage.MPOS_CODEPAGE_VISCII:
                        if (VisciiLow.TryGetValue(ch, out byte low))
                        {
                            result.Add(low);
                            continue;
                        }
                        index = VisciiHigh.IndexOf(ch);
                        // Position n gives byte 0x80 + n, so the first character of the table
                        // becomes 0x80; any character not in the table becomes '?' (0x3F).
                        result.Add(index >= 0 ? (byte)(0x80 + index) : (byte)'?');
                        break;
                    // Reached by 3102 under any of its three names.
                    case MPosCodePage.MPOS_CODEPAGE_TCVN_CAPTIAL:
                        // capital fonts print every letter of the VN3 chart as a capital
                        index = Tcvn3High.IndexOf(char.ToLowerInvariant(ch));
                        // Capitals are folded to the small letter that the VN3 table holds, so
                        // both cases of a letter give the same byte, 0xA0 + position.
                        result.Add(index >= 0 ? (byte)(0xA0 + index) : (byte)'?');
                        break;
                    // Every other codePage lands here, including 3101 and pages that are not
                    // Vietnamese.
                    default:
                        // VN3 holds the small letters and the capitals without tone marks (0xA1 - 0xA7)
                        index = Tcvn3High.IndexOf(ch);
                        // An upper-case character is kept only at index 1 to 7, which gives bytes
                        // 0xA1 to 0xA7; one found further on, or not found at all, becomes '?'.
                        // Characters that are not upper case, such as small letters and marks, are
                        // kept at any position.
                        bool inChart = index >= 0 && (!char.IsUpper(ch) || index <= 0x07);
                        result.Add(inChart ? (byte)(0xA0 + index) : (byte)'?');
                        break;
                }
            }
            return result.ToArray();
        }
    }
}
