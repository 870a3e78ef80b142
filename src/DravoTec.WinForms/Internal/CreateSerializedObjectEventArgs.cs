using System;
using System.Reflection;

namespace DravoTec.WinForms.Internal {
    /// <summary>
    /// Event that's sent to the user upon creation via serialization.
    /// </summary>
    public class CreateSerializedObjectEventArgs : EventArgs {
        Type type;
        Assembly assembly;

        object obj = null;

        /// <summary>
        /// Creates the event.
        /// </summary>
        /// <param name="type">Type of created object.</param>
        /// <param name="mainAssembly">main calling assembly.</param>
        public CreateSerializedObjectEventArgs(Type type, Assembly mainAssembly) {
            this.type = type;
            this.assembly = mainAssembly;
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public Type Type {
            get { return type; }
        }

        /// <summary>
        /// Gets the main assembly.
        /// </summary>
        /// <value>The main assembly.</value>
        public Assembly MainAssembly {
            get { return assembly; }
        }

        /// <summary>
        /// Gets/sets the object.
        /// </summary>
        /// <value>The object.</value>
        public object Object {
            get { return obj; }
            set { obj = value; }
        }
    }
}
