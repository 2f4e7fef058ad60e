/*
 * Enumerates whether a value comes from a component or a command.
 */
using Newtonsoft.Json;

namespace TelraVan.WebRecorder.Model
{
public enum EValueSource
    {
        Component,
        Command
    }
}
