using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using NLog;

namespace WeltaRa.Utils
{
    /// <summary>
    /// Byte, stream and file helpers for the site traffic and the uploaded files. Text is UTF-8
    /// unless a method says otherwise.
    /// </summary>
    public class IOUtil
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Reads the stream to its end and closes it; for a response stream this gives the
        /// connection back.
        /// </summary>
        public static byte[] readAllBytes(Stream stream)
        {
            using (stream)
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        public static byte[] encodeString(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }

        /// <summary>
        /// Decodes the bytes from offset to the end as UTF-8 text.
        /// </summary>
        public static string decodeBytes(byte[] bytes, int offset)
        {
            return Encoding.UTF8.GetString(bytes, offset, bytes.Length - offset);
        }

        /// <summary>
        /// Unzips the GZip data that starts at offset and decodes it as UTF-8 text.
        /// </summary>
        public static string decodeGzipBytes(byte[] bytes, int offset)
        {
            return Encoding.UTF8.GetString(decompressGzipBytes(bytes, offset));
        }

        /// <summary>
        /// Unzips the GZip data that starts at offset.
        /// </summary>
        public static byte[] decompressGzipBytes(byte[] bytes, int offset)
        {
            using (var gzipStream = new GZipStream(new MemoryStream(bytes, offset, bytes.Length - offset), CompressionMode.Decompress))
            {
                return readAllBytes(gzipStream);
            }
        }

        public static string readUtf8StringFromStream(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Copies the whole file into the stream; the stream is left open.
        /// </summary>
        public static void writeFileToStream(string filePath, Stream stream)
        {
            using (FileStream fileStream = File.OpenRead(filePath))
            {
                fileStream.CopyTo(stream);
            }
        }

        /// <summary>
        /// Reads a UTF-8 file; tag names the file in the log. Errors are thrown to the caller.
        /// </summary>
        public static string ReadUtf8File(string filePath, string tag)
        {
            Logger.Info("reading " + tag + " file " + filePath);
            return File.ReadAllText(filePath, Encoding.UTF8);
        }

        /// <summary>
        /// Like ReadUtf8File, but an error is logged and null is returned.
        /// </summary>
        public static string ReadUtf8FileSafe(string filePath, string tag)
        {
            try
            {
                return ReadUtf8File(filePath, tag);
            }
            catch (Exception ex)
            {
                Logger.ErrorException("error while reading " + tag + " file " + filePath, ex);
                return null;
            }
        }

        public static string convertFileToBase64(string filePath)
        {
            return Convert.ToBase64String(File.ReadAllBytes(filePath));
        }

        /// <summary>
        /// Decodes base64 text with Encoding.Default, the encoding the log is written back with.
        /// </summary>
        public static string convertBase64ToString(string base64)
        {
            return Encoding.Default.GetString(Convert.FromBase64String(base64));
        }
    }
}
