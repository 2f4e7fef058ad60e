using System.IO;

namespace WeltaRa.Utils
{
    public class StreamUtils
    {
        /// <summary>
        /// True when the data written so far ends with the end-of-message byte (0); the reader then
        /// stops without waiting for the peer to close the connection.
        /// </summary>
        public static bool isEOF(MemoryStream stream)
        {
            return stream.Length > 0 && stream.GetBuffer()[stream.Length - 1] == 0;
        }
    }
}
