/*
 * Contract for reading error lines out of a transports import .dat file.
 */
using System.Collections.Generic;

namespace TelraVan
{
    public interface IDatFileReader
    {
        List<string> GetErrorsFromTransportsImportDatFile(string TransportsImportReultFilePath);
    }
}
