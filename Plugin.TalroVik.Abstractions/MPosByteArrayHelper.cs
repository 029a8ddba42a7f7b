namespace Plugin.TalroVik.Abstractions
{
    /// <summary>
    /// Byte array helpers used by the connection and the data parsers.
    /// </summary>
    public static class MPosByteArrayHelper
    {
        public static byte[] concat(byte[][] arrays)
        {
            // Null inner arrays are skipped; a null outer array throws.
            return arrays.Where(x => x != null).SelectMany(x => x).ToArray();
        }

        public static byte[] getSubDataArray(byte[] data, int offset, int length)
        {
            // An offset or length past the end gives a shorter or empty array instead of throwing.
            return data.Skip(offset).Take(length).ToArray();
        }

        public static string hexaString(byte[] data)
        {
            return data == null ? "" : BitConverter.ToString(data).Replace("-", " ");
        }

        /// <summary>
        /// Positions at which pattern starts in data, in order.
        /// </summary>
        public static List<int> searchBytePattern(byte[] pattern, byte[] data)
        {
            var positions = new List<int>();
            // Matches may overlap: 11 11 in 11 11 11 gives 0 and 1. An empty pattern matches at
            // every index from 0 to data.Length.
            for (int i = 0; i + pattern.Length <= data.Length; i++)
            {
                if (data.AsSpan(i, pattern.Length).SequenceEqual(pattern))
                {
                    positions.Add(i);
                }
            }
            return positions;
        }
    }
}
