/*
 * Reads one column from PowerShell objects, taking either a named property or the result of a
 * script block run per row. PSObject results are unwrapped to their base object. A Run flag makes
 * reads return doubles, except when the first value read is a DateTime. Values stored through
 * SetExtra replace normal reads entirely, and PropertyType reflects the type seen on the latest
 * read.
 */
using DravoTec.WinForms.Internal;
using ValnoVo.Data;
using System;
using System.Collections.Generic;
using System.Management.Automation;

namespace ValnoVo.Commands
{
	internal class PsPropertyDescriptor : TypedDescriptor
    {
        /// <summary>
        /// Set only by the property constructor, and read by HasScriptOrMethod.
        /// </summary>
        private PSMemberTypes memberType;

        /// <summary>
        /// Keyed by row object. Once any entry exists, every read comes from here, and rows that
        /// are missing return null.
        /// </summary>
        private Dictionary<object, object> extras;

        /// <summary>
        /// Reported by PropertyType while Run is clear, and updated as values are read.
        /// </summary>
        private Type valueType;

        private ScriptBlock script;

        private CommandHelpers.ScriptBlockInvoker invoker;

        /// <summary>
        /// While Run is set, the first value read decides whether the column switches to DateTime.
        /// </summary>
        private bool firstRead;

        private PsObjectDataProvider provider;

        private CommandFlags flags;

        /// <summary>
        /// Script or note properties declared as double convert to double. A DateTime type is
        /// recorded immediately.
        /// </summary>
        public PsPropertyDescriptor(PsObjectDataProvider provider, PSPropertyInfo property, Type type)
            : base(property.Name, type)
        {
            this.provider = provider;
            this.memberType = property.MemberType;
            if (this.memberType == PSMemberTypes.ScriptProperty || this.memberType == PSMemberTypes.NoteProperty)
            {
                if (type == typeof(double))
                {
                    this.flags = this.flags | CommandFlags.Run;
                }
            }
            if (type == typeof(DateTime))
            {
                this.valueType = type;
            }
            this.firstRead = true;
        }

        /// <summary>
        /// Builds an expression column, whose value is the script block's result for each row.
        /// </summary>
        public PsPropertyDescriptor(string name, ScriptBlock script, Type type)
            : base(name, type)
        {
            this.script = script;
            this.invoker = new CommandHelpers.ScriptBlockInvoker(this.script);
            if (type == typeof(double))
            {
                this.flags = this.flags | CommandFlags.Run;
            }
            this.firstRead = true;
        }

        public void ClearExtras()
        {
            this.extras = null;
        }

        internal object ReadValue(object row, bool fromExtras)
        {
            object obj = null;
            if (fromExtras)
            {
                if (!this.extras.TryGetValue(row, out obj))
                {
                    return null;
                }
            }
            else
            {
                PSObject psObject = (PSObject)row;
                if (this.script == null)
                {
                    // A property missing from the object yields null rather than an error.
                    PSMemberInfo item = psObject.Properties[base.Name];
                    if (item == null)
                    {
                        return null;
                    }
                    obj = item.Value;
                }
                else
                {
                    obj = this.invoker.Invoke(psObject);
                }
                PSObject baseObject = obj as PSObject;
                if (baseObject != null)
                {
                    obj = baseObject.BaseObject;
                    // A wrapped null clears the reported type so that PropertyType falls back to the declared
                    // property type.
                    if (obj == null)
                    {
                        this.valueType = null;
                    }
                    else
                    {
                        // After the first read, Run converts directly. The first read falls
                        // through to the DateTime check below.
                        if ((this.flags & CommandFlags.Run) == CommandFlags.Run)
                        {
                            if (!this.firstRead)
                            {
                                this.valueType = typeof(double);
                                return Convert.ToDouble(obj);
                            }
                        }
                        else
                        {
                            // Without Run, the value's own type is recorded, and 64-bit integers
                            // are widened. For example, long 5 returns 5.0 and PropertyType
                            // becomes double.
                            this.valueType = obj.GetType();
                            TypeCode type = Type.GetTypeCode(this.valueType);
                            if (type == TypeCode.Int64)
                            {
                                this.valueType = typeof(double);
                                return (double)((long)obj);
                            }
                            if (type == TypeCode.UInt64)
                            {
                                this.valueType = typeof(double);
                                return (double)((ulong)obj);
                            }
                        }
                    }
                }
            }
            if ((this.flags & CommandFlags.Run) != CommandFlags.Run)
            {
                return obj;
            }
            if (!this.firstRead)
            {
                this.valueType = typeof(double);
                return Convert.ToDouble(obj);
            }
            // If the first value is a DateTime, Run is cleared for good and later values pass
            // through unchanged. Otherwise the value is converted to double.
            this.firstRead = false;
            if (obj is DateTime)
            {
                this.flags = this.flags & ~CommandFlags.Run;
                this.valueType = typeof(DateTime);
                return obj;
            }
            this.valueType = typeof(double);
            return Convert.ToDouble(obj);
        }

        public override object GetValue(object component)
        {
            bool fromExtras = true;
            if (this.extras == null)
            {
                fromExtras = false;
            }
            object obj = null;
            try
            {
                obj = this.ReadValue(component, fromExtras);
            }
            catch (Exception)
            {
                return null;
            }
            return obj;
        }

        public bool ShouldConvertToDouble()
        {
            return (this.flags & CommandFlags.Run) == CommandFlags.Run;
        }

        public void SetConvertToDouble(bool value)
        {
            if (!value)
            {
                this.flags = this.flags & ~CommandFlags.Run;
                return;
            }
            this.flags = this.flags | CommandFlags.Run;
        }

        /// <summary>
        /// Setting the same row again overwrites its earlier value.
        /// </summary>
        public void SetExtra(object row, object value)
        {
            if (this.extras == null)
            {
                this.extras = new Dictionary<object, object>();
            }
            this.extras[row] = value;
        }

        public override Type PropertyType
        {
            get
            {
                // Run forces double no matter which values were read.
                if ((this.flags & CommandFlags.Run) == CommandFlags.Run)
                {
                    return typeof(double);
                }
                else
                {
                    return this.valueType ?? base.PropertyType;
                }
            }
        }

        public bool HasScriptOrMethod()
        {
            return this.script != null || this.memberType == PSMemberTypes.ScriptProperty;
        }
    }
}
