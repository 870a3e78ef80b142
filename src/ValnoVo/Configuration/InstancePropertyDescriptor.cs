/*
 * Wraps a PropertyDescriptor so that reads, writes, resets and serialization checks all act on one
 * fixed object, whatever component the caller passes, while reporting a chosen component type.
 * Name and attributes come from the wrapped descriptor through the base constructor.
 */
using System;
using System.ComponentModel;

namespace ValnoVo.Configuration
{
    class InstancePropertyDescriptor : PropertyDescriptor
    {
        private object instance;
        private PropertyDescriptor innerDescriptor;
        private Type componentType;

        public InstancePropertyDescriptor(Type type, object target, PropertyDescriptor descriptor)
            : base(descriptor)
        {
            componentType = type;
            instance = target;
            innerDescriptor = descriptor;
        }

        public override bool CanResetValue(object component)
        {
            return innerDescriptor.CanResetValue(instance);
        }

        public override Type ComponentType
        {
            // Returns the supplied type rather than the wrapped descriptor's type, so the property
            // can be presented as belonging to another type.
            get { return componentType; }
        }

        public override object GetValue(object component)
        {
            // The component argument is ignored here, as in every other value method of this
            // class.
            return innerDescriptor.GetValue(instance);
        }

        public override bool IsReadOnly
        {
            get { return innerDescriptor.IsReadOnly; }
        }

        public override Type PropertyType
        {
            get { return innerDescriptor.PropertyType; }
        }

        public override void ResetValue(object component)
        {
            innerDescriptor.ResetValue(instance);
        }

        public override void SetValue(object component, object value)
        {
            innerDescriptor.SetValue(instance, value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return innerDescriptor.ShouldSerializeValue(instance);
        }
    }
}
