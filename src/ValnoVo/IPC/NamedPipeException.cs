/*
 * Base of the interprocess exceptions (IpcConnection): a failure of a named pipe or channel, with a
 * numeric cause and whether the connection can still be used afterwards.
 */
using System;
using System.Runtime.Serialization;

namespace ValnoVo.IPC
{
    [Serializable]
    internal class NamedPipeException : Exception
    {
        /// <summary>
        /// The cause of the failure (0 when none was given).
        /// </summary>
        protected int cause;

        /// <summary>
        /// False once the failure has made the connection unusable.
        /// </summary>
        protected bool bConnect = true;

        public NamedPipeException(string message) : base(message) { }

        protected NamedPipeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            cause = info.GetInt32("Cause");
            bConnect = info.GetBoolean("Connected");
        }

        public int Cause
        {
            get { return cause; }
        }

        public bool Connected
        {
            get { return bConnect; }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Cause", cause);
            info.AddValue("Connected", bConnect);
        }
    }
}
