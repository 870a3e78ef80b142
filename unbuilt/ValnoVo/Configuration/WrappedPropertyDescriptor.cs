/*
 * Exposes a property through another component type. Every value operation goes to the stored
 * parent object, not to the component the caller passes in. Name and attributes come from the
 * source descriptor through the base constructor. PropertyType and IsReadOnly are taken from the
 * source, while ComponentType reports the type given at construction.
 */
using System;
using System.ComponentModel;

namespace ValnoVo.Configuration
{
    internal class WrappedPropertyDescriptor : System.ComponentModel.PropertyDescriptor
    {
        private object m_parent;
        private PropertyDescriptor m_source;
        private Type m_componentType;
        public WrappedPropertyDescriptor(Type componentType, object parent, PropertyDescriptor source)
            : base(source)
        {
            m_componentType = componentType;
            m_parent = parent;
            m_source = source;
        }

        public override bool CanResetValue(object component)
        {
            return m_source.CanResetValue(m_parent);
        }

        public override Type ComponentType
        {
            get
            {
                return m_componentType;
            }
        }

        public override object GetValue(object component)
        {
            // The component argument is ignored, as it is in CanResetValue, ResetValue, SetValue
            // and ShouldSerializeValue, which all act on m_parent.
            return m_source.GetValue(m_parent);
        }

        public override bool IsReadOnly
        {
            get
            {
                return m_source.IsReadOnly;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return m_source.PropertyType;
            }
        }

        public override void ResetValue(object component)
        {
            m_source.ResetValue(m_parent);
        }

        public override void SetValue(object component, object value)
        {
            m_source.SetValue(m_parent, value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return m_source.ShouldSerializeValue(m_parent);
        }
    }
}
