/*
 * Exception type carrying a message and the inner exception that caused it.
 */
using System;

namespace PlayerLogic.WebPlayer.Exceptions
{
    public class WebDriverFaildToInitializeException : Exception
    {
        public WebDriverFaildToInitializeException(string message, Exception e) : base(message, e) { }
    }
}
