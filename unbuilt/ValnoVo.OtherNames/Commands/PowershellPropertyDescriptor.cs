using System;
using System.Collections.Generic;
using System.Management.Automation;
using DravoTec.WinForms.Internal;
using ValnoVo.Commands;
namespace ValnoVo.Commands
{
    internal class PowershellPropertyDescriptor : DravoTec.WinForms.Internal.TypedDescriptor
    {
        private DescriptorFlags flags;
        private PowershellDataProvider provider;
        private PSMemberTypes memberType;
        /// <summary>
        /// Keyed by component and created by SetCacheValue, then dropped by ClearCache. Its
        /// presence alone switches a to cached reads.
        /// </summary>
        private Dictionary<object, object> cache;
        private Type actualType;
        private ScriptBlock script;
        private PowerShellHelper.RawScriptInvoker invoker;
        /// <summary>
        /// Lets only the first value read under the flag decide whether the column turns into a
        /// DateTime column.
        /// </summary>
        private bool firstValue;

        public PowershellPropertyDescriptor(PowershellDataProvider owner, PSPropertyInfo property, Type valueType)
            : base(property.Name, valueType)
        {
            this.provider = owner;
            this.memberType = property.MemberType;
            // Only script and note properties declared as double get the flag here; other columns
            // can get it later through SetConvertsToDouble.
            if ((memberType == PSMemberTypes.ScriptProperty) || (memberType == PSMemberTypes.NoteProperty))
            {
                if (valueType == typeof(double))
                {
                    flags |= DescriptorFlags.a;
                }
            }
            // Date columns report DateTime from the start, before any value is read.
            if (valueType == typeof(DateTime))
            {
                this.actualType = valueType;
            }
            this.firstValue = true;
        }

        public PowershellPropertyDescriptor(string name, ScriptBlock expression, Type valueType)
            : base(name, valueType)
        {
            this.script = expression;
            // Script-backed columns evaluate the script once per object through this invoker
            // instead of reading a member.
            this.invoker = new PowerShellHelper.RawScriptInvoker(script);
            if (valueType == typeof(double))
            {
                flags |= DescriptorFlags.a;
            }
            this.firstValue = true;
        }

        public override Type PropertyType
        {
            get
            {
                // The flag takes precedence over actualType, which in turn takes precedence over
                // the type given to the base constructor.
                if ((flags & DescriptorFlags.a) != (DescriptorFlags)0)
                {
                    return typeof(double);
                }
                if (this.actualType != null)
                {
                    return this.actualType;
                }
                return base.PropertyType;
            }
        }

        public bool IsComputed()
        {
            // True for script-backed columns and for PowerShell ScriptProperty members.
            return ((this.script != null) || (memberType == PSMemberTypes.ScriptProperty));
        }

        public bool ConvertsToDouble()
        {
            return ((flags & DescriptorFlags.a) != (DescriptorFlags)0);
        }

        public void SetConvertsToDouble(bool value)
        {
            if (value)
            {
                flags |= DescriptorFlags.a;
            }
            else
            {
                flags &= ~DescriptorFlags.a;
            }
        }

        public void SetCacheValue(object key, object value)
        {
            if (this.cache == null)
            {
                this.cache = new Dictionary<object, object>();
            }
            this.cache[key] = value;
        }

        public void ClearCache()
        {
            this.cache = null;
        }

        internal object ReadValue(object component, bool fromCache)
        {
            object f = null;
            // With fromCache set, the cache must already exist, and a component missing from it
            // gives null.
            if (fromCache)
            {
                if (!this.cache.TryGetValue(component, out f))
                {
                    return null;
                }
            }
            else
            {
                PSObject obj2 = (PSObject)component;
                if (this.script != null)
                {
                    f = this.invoker.Invoke(obj2);
                }
                else
                {
                    // The lookup uses the descriptor's Name; a missing member yields null without
                    // touching actualType.
                    PSMemberInfo info1 = obj2.Properties[this.Name];
                    if (info1 == null)
                    {
                        return null;
                    }
                    f = info1.Value;
                }
                // PSObject results are unwrapped to their base object so the type checks below see
                // the real value.
                PSObject obj3 = f as PSObject;
                if (obj3 != null)
                {
                    f = obj3.BaseObject;
                    if (f == null)
                    {
                        this.actualType = null;
                    }
                    else
                    {
                        if ((flags & DescriptorFlags.a) != (DescriptorFlags)0)
                        {
                            // Example: a double-flagged note property whose first value is a
                            // DateTime clears the flag for good and returns the date. Every later
                            // value then keeps its own type.
                            if (this.firstValue)
                            {
                                this.firstValue = false;
                                if (f is DateTime)
                                {
                                    flags &= ~DescriptorFlags.a;
                                    this.actualType = typeof(DateTime);
                                    return f;
                                }
                            }
                            this.actualType = typeof(double);
                            return Convert.ToDouble(f);
                        }
                        // Without the flag, the reported type tracks this value. 64-bit integers
                        // are turned into double, so a long 5 comes back as 5.0 typed double.
                        this.actualType = f.GetType();
                        TypeCode typeCode1 = Type.GetTypeCode(this.actualType);
                        if (typeCode1 == TypeCode.Int64)
                        {
                            this.actualType = typeof(double);
                            return (double)((long)f);
                        }
                        if (typeCode1 == TypeCode.UInt64)
                        {
                            this.actualType = typeof(double);
                            return (double)((ulong)f);
                        }
                    }
                }
            }
            // Cache hits and values that were not PSObjects reach this check and follow the same
            // first-value rule.
            if ((flags & DescriptorFlags.a) != (DescriptorFlags)0)
            {
                if (this.firstValue)
                {
                    this.firstValue = false;
                    if (f is DateTime)
                    {
                        flags &= ~DescriptorFlags.a;
                        this.actualType = typeof(DateTime);
                        return f;
                    }
                }
                this.actualType = typeof(double);
                return Convert.ToDouble(f);
            }
            return f;
        }

        public override object a(object component)
        {
            try
            {
                return this.ReadValue(component, this.cache != null);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
