/*
 * Exception type for the inter-process layer, built on NamedPipeException: one constructor records
 * a numeric severity in the inherited cause member and clears bConnect when it equals 2; a protected
 * constructor supports deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace ValnoVo.IPC
{
    /// <summary>
	/// Exception raised by the inter-process communication layer
	/// </summary>
	internal class IpcChannel : NamedPipeException
	{
		#region " Constructors, Destructor "

		/// <summary>
		/// Passes the message to the base constructor
		/// </summary>
		public IpcChannel(string message) : base(message) {}

		/// <summary>
		/// Stores the severity; severity 2 disables the retry flag
		/// </summary>
		/// <param name="message"></param>
		/// <param name="severity"></param>
		public IpcChannel(string message, int severity) : base(message)
		{
			this.cause = severity;
			// Only exactly 2 clears bConnect; any other value, including larger ones, leaves it as
			// the base set it.
			if (severity == 2)
			{
				this.bConnect = false;
			}
		}	
    
		#endregion

		#region " ISerializable "

		/// <summary>
		/// Deserialization constructor; this class adds no fields, so everything restored comes
		/// from the base constructor.
		/// </summary>
		protected IpcChannel(SerializationInfo info, StreamingContext context) : base(info, context) {}

		#endregion
    
	}
}
