/*
 * Defines an IpcError subtype built from a message and an optional integer code, with a
 * serialization constructor that rebuilds it through the base type.
 */
using System.Runtime.Serialization;
namespace ValnoVo.IPC
{
    internal class IpcFault : IpcError
    {
        public IpcFault(string message) : base(message)
        {
        }

        public IpcFault(string message, int code) : base(message)
        {
            this.b = code;
            // Only code 2 sets the inherited a to false; any other code leaves it as the base
            // constructor set it.
            if (code == 2)
            {
                this.a = false;
            }
        }

        protected IpcFault(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
