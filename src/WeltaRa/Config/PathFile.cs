using System.Runtime.InteropServices;
using System.Text;

namespace WeltaRa.Config
{
    /// <summary>
    /// A file path in its long form and in the Windows short (8.3) form that SAP commands take. The
    /// short form is asked from Windows when it is read, so the file should exist by then.
    /// </summary>
    public class PathFile
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int GetShortPathName(string longPath, StringBuilder shortPath, int bufferSize);

        public string LongPath { get; private set; }

        public string ShortPath
        {
            get
            {
                var shortPath = new StringBuilder(1024);
                int length = GetShortPathName(LongPath, shortPath, shortPath.Capacity);
                // Windows gives 0 when the path has no short form (e.g. the file is missing).
                return length > 0 ? shortPath.ToString() : LongPath;
            }
        }

        public PathFile(string longPath)
        {
            LongPath = longPath;
        }

        public PathFile(PathFile pathFile)
        {
            LongPath = pathFile.LongPath;
        }

        public void generatePath(string directory, string fileName)
        {
            LongPath = directory + fileName;
        }
    }
}
