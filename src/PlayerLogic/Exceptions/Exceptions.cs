/*
 * Declares two exception types that add nothing to Exception beyond the message given to their
 * constructors, so callers can tell them apart only by type.
 */
using System;

namespace PlayerLogic.Exceptions
{
    public class CannotPlayMultipleRunsAtOnceException : Exception
    {
        public CannotPlayMultipleRunsAtOnceException(string message) : base(message)
        {

        }
    }
}

namespace PlayerLogic.Exceptions
{
    public class ScriptObjectNotFoundException : Exception
    {
        

        public ScriptObjectNotFoundException(string message) : base(message)
        {
            
        }
    }
}
