using System;
using System.IO;
using System.IO.Packaging;
using System.Xml.Serialization;

namespace WeltaRa.Utils
{
    /// <summary>
    /// File and folder helpers.
    /// </summary>
    public static class FileSystemUtils
    {
        public static string CombinePaths(params string[] paths)
        {
            return Path.Combine(paths);
        }

        /// <summary>
        /// Copies the files of a folder into another, creating it when missing; with copySubDirs
        /// the subfolders are copied too, and with overwrite existing files are replaced.
        /// </summary>
        public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs, bool overwrite)
        {
            DirectoryInfo sourceDir = new DirectoryInfo(sourceDirName);
            Directory.CreateDirectory(destDirName);

            foreach (FileInfo file in sourceDir.GetFiles())
            {
                file.CopyTo(Path.Combine(destDirName, file.Name), overwrite);
            }

            if (copySubDirs)
            {
                foreach (DirectoryInfo subDir in sourceDir.GetDirectories())
                {
                    DirectoryCopy(subDir.FullName, Path.Combine(destDirName, subDir.Name), true, overwrite);
                }
            }
        }
        /// <summary>
        /// Writes the object as XML (XmlSerializer) to the file; with append it is added at the end.
        /// </summary>
        public static void WriteToXmlFile<T>(string filePath, T objectToWrite, bool append) where T : new()
        {
            using (TextWriter writer = new StreamWriter(filePath, append))
            {
                new XmlSerializer(typeof(T)).Serialize(writer, objectToWrite);
            }
        }

        /// <summary>
        /// Adds a file to the zip package under folderInZip ('\\' or '/' separated, may be empty),
        /// by its own name or by nameInZip.
        /// </summary>
        public static void AddFileToZip(Package zip, string filePath, string folderInZip, string nameInZip = null)
        {
            string name = nameInZip ?? Path.GetFileName(filePath);
            Uri partUri = PackUriHelper.CreatePartUri(new Uri((folderInZip + name).Replace('\\', '/'), UriKind.Relative));
            PackagePart part = zip.CreatePart(partUri, "application/octet-stream", CompressionOption.Normal);
            using (Stream source = File.OpenRead(filePath))
            using (Stream target = part.GetStream(FileMode.Create))
            {
                CopyStream(source, target);
            }
        }

        /// <summary>
        /// Creates a text part in the zip package.
        /// </summary>
        public static void CreateFileInZip(Package zip, Uri partUri, string content)
        {
            PackagePart part = zip.CreatePart(partUri, "text/plain", CompressionOption.Normal);
            using (var writer = new StreamWriter(part.GetStream(FileMode.Create)))
            {
                writer.Write(content);
            }
        }

        public static void CopyStream(Stream source, Stream target)
        {
            source.CopyTo(target);
        }
    }
}
