using System.IO;

namespace WeltaRa.Utils
{
    /// <summary>
    /// File and folder helpers.
    /// </summary>
    public static class FileSystemUtils
    {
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
    }
}
