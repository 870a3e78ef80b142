/*
 * Carries the type to create and the main assembly from TypeHelpers.CreateSerializedObject to a
 * handler, which supplies an instance by setting Object.
 */
using System;
using System.Reflection;

namespace DravoTec.Designer.Internal
{
    public class CreateSerializedObjectEventArgs : EventArgs
    {
        private Type type;

        private Assembly mainAssembly;

        private object createdObject;

        public CreateSerializedObjectEventArgs(Type type, Assembly mainAssembly)
        {
            this.type = type;
            this.mainAssembly = mainAssembly;
        }

        public Type Type
        {
            get
            {
                return this.type;
            }
        }

        public Assembly MainAssembly
        {
            get
            {
                return this.mainAssembly;
            }
        }

        /// <summary>
        /// Starts null; only a non-null value set by the handler replaces default construction.
        /// </summary>
        public object Object
        {
            get
            {
                return this.createdObject;
            }
            set
            {
                this.createdObject = value;
            }
        }
    }
}
