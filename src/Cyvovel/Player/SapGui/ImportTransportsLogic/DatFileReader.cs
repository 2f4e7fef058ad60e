/*
 * Reads a transport-import result file, which is the given path plus ".data", and returns the
 * lines that mention errors. If the file is missing or cannot be read, the list holds a fixed
 * message instead. An empty list means the file had no error lines.
 */
using TelraVan;
using System;
using System.Collections.Generic;
using System.IO;

namespace Cyvovel.Player.SapGui.ImportTransportsLogic
{
    public class DatFileReader : IDatFileReader
    {
        public const string fileNotFound = "Error: output result file not found";
        public const string accessDenied = "Error: cant access output result file";

        public List<string> GetErrorsFromTransportsImportDatFile(string transportsImportReultFilePath)
        {
            string tempReultFileExtension = ".data";
            string fileWithExtention = transportsImportReultFilePath + tempReultFileExtension;

            List<string> errors = new List<string>();
            if (!File.Exists(fileWithExtention))
            {
                errors.Add(fileNotFound);
                return errors;
            }

            try
            {
                using (StreamReader sr = new StreamReader(fileWithExtention))
                {
                    while (!sr.EndOfStream)
                    {
                        string line = sr.ReadLine();
                        // The match is case-sensitive, so a line that contains only "error" is not
                        // collected.
                        if (line.Contains("Error"))
                        {
                            errors.Add(line);
                        }
                    }
                }
            }
            catch (IOException)
            {
                // Lines collected before the read failed stay in the list, ahead of this message.
                errors.Add(accessDenied);
            }
            return errors;
        }
    }
}
