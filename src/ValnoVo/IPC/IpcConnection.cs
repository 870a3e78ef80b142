/*
 * Builds on NamedPipeException to add an optional numeric cause for named pipe failures. Both
 * public constructors pass the message to the base class, and the serialization constructor lets
 * the exception be rebuilt from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace ValnoVo.IPC
{
    /// <summary>
    /// Exception raised by a named pipe operation.
    /// </summary>
    internal class IpcConnection : NamedPipeException
    {
        #region Constructor
        /// <summary>
        /// Create a new instance of the exception class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public IpcConnection(string message) : base(message) { }

        /// <summary>
        /// Create a new instance of the exception class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="cause">The cause of the exception; 2 marks the connection as unusable.</param>
        public IpcConnection(string message, int cause) : base(message)
        {
            // The cause is stored for every value, so it stays available even when the connection
            // state is left alone.
            this.cause = cause;
            // Only cause 2 clears bConnect. Any other value, such as 1, leaves it unchanged, and
            // the message-only constructor never touches it.
            if (cause == 2)
                bConnect = false;             
        }

        /// <summary>
        /// Constructor for serialization.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The serialization context.</param>
        protected IpcConnection(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion
    }
}
