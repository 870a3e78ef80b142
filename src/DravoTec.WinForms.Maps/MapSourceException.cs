using System.Runtime.Serialization;
using System;

namespace DravoTec.WinForms.Maps
{
    /// <summary>
    /// Represents an exception in <see cref="DravoTec.WinForms.Maps.MapSource"/> objects.
    /// </summary>
    /// <seealso cref="DravoTec.WinForms.Maps.MapSource" />
    [Serializable]
    public class MapSourceException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapSourceException"/> class.
        /// </summary>
        public MapSourceException() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapSourceException"/> class.
        /// </summary>
        /// <param name="message">Message containing information about the exception.</param>
        public MapSourceException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapSourceException"/> class.
        /// </summary>
        /// <param name="message">Message containing information about the exception.</param>
        /// <param name="e">Inner exception.</param>
        public MapSourceException(string message, Exception e) : base(message, e)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapSourceException"/> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
        protected MapSourceException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
