/*
 * An exception that carries an EngineTypes value along with its message and optional inner
 * exception; the parameterless constructor leaves EngineType at its default.
 */
using TelraVan.Player.PlayableScript;
using System;

namespace Cyvovel.Player.SapGui
{
    public class StartPlayException : Exception
    {
        public EngineTypes EngineType { get; set; }
        public StartPlayException() : base() { }
        public StartPlayException(string message, EngineTypes engineType) : base(message) { EngineType = engineType; }
        public StartPlayException(string message, EngineTypes engineType, Exception e) : base(message, e) { EngineType = engineType; }

    }
}
