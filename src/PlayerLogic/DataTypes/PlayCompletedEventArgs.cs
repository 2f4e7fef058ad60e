using System;

namespace PlayerLogic.DataTypes
{
    /// <summary>
    /// contains exception thrown when playing
    /// </summary>
    public class PlayCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// the exception thrown when playing
        /// </summary>
        public Exception Error { get; set; }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="exception">the exception thrown when playing</param>
        public PlayCompletedEventArgs(Exception exception)
        {
            // No null check is made, so Error holds exactly what was passed in.
            Error = exception;
        }
    }
}
