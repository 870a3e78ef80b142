/*
 * Picks which properties of a PowerShell object become columns by offering each candidate as a
 * ColumnDefinition to a CommandFilter callback, which stops the walk by returning false.
 * IsPropertySelected runs first. With an explicit name list it offers exactly those names, falling
 * back to script settings for names the object lacks; otherwise it offers properties whose types
 * resolve immediately and sets aside deferred ones. ProcessProperties must follow, offering the
 * set-aside columns only when no numeric column has been seen. Types come from the declared type
 * name or, failing that, from the live value.
 */
namespace ValnoVo.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Management.Automation;

    internal class PropertyFilter
    {
        /// <summary>
        /// Deferred integral columns, created on first use by ClassifyProperty and not cleared
        /// here, so they accumulate across calls on one instance.
        /// </summary>
        private List<ColumnDefinition> m_integralColumns;
        /// <summary>
        /// Deferred non-integral columns; ProcessProperties offers them only when no numeric or
        /// integral column exists.
        /// </summary>
        private List<ColumnDefinition> m_otherColumns;
        private bool m_hasNumeric;
        private bool m_hasIntegral;
        /// <summary>
        /// Explicit property names; when non-empty they replace the scan over all properties, and
        /// they also admit deferred flag properties.
        /// </summary>
        private StringCollection m_properties;
        /// <summary>
        /// Lower-case names whose values may be parsed as double; null lets every name be parsed.
        /// </summary>
        private StringCollection m_numericNames;
        private CommandFilter m_filter;
        private BaseInfo m_info;
        private NamedValueList m_scripts;
        private bool m_expandNested;

        public PropertyFilter(BaseInfo info)
        {
            this.m_info = info;
            // Without an explicit list, the built-in SelectValueField callback records the chosen
            // value field into the BaseInfo.
            this.m_filter = new CommandFilter(this.SelectValueField);
        }

        public PropertyFilter(NamedValueList scripts, StringCollection properties, StringCollection numericNames, CommandFilter filter)
        {
            this.m_properties = properties;
            this.m_numericNames = numericNames;
            this.m_filter = filter;
            this.m_scripts = scripts;
        }

        private bool SelectValueField(object sender, ColumnDefinition column)
        {
            bool integral = AppHelpers.IsIntegralType(column.ValueType);
            // Each call overwrites the field list, so the last column offered before the walk
            // stops is the one kept.
            this.m_info.m_valueFields = new string[] { column.Property.Name };
            // Returning false on an integral column ends the walk, so the first integral column
            // offered wins.
            return !integral;
        }

        private Type GetPropertyType(PSPropertyInfo property, out bool isDeferred, out bool isFlag)
        {
            isDeferred = false;
            isFlag = false;
            string name = property.Name;
            // Yields null when the type name cannot be loaded; only note properties then fall back
            // to inspecting their value.
            Type type = Type.GetType(property.TypeNameOfValue);
            if (type == null)
            {
                if (property.MemberType != PSMemberTypes.NoteProperty)
                {
                    return null;
                }
                if (!this.TryResolveValueType(property, ref type))
                {
                    return null;
                }
            }
            isFlag = (type == typeof(bool)) || type.IsEnum;
            if (type == typeof(object))
            {
                isDeferred = true;
            }
            // Note properties named with a PS prefix are both deferred and flags, so
            // ClassifyProperty drops them unless listed explicitly.
            if ((property.MemberType == PSMemberTypes.NoteProperty) && name.StartsWith("PS"))
            {
                isDeferred = true;
                isFlag = true;
            }
            if (property.MemberType == PSMemberTypes.ScriptProperty)
            {
                // Script properties take their value's runtime type when it can be read; on
                // failure the declared type is kept.
                this.TryResolveValueType(property, ref type);
            }
            if ((type == typeof(long)) || (type == typeof(ulong)))
            {
                isDeferred = true;
            }
            // TimeSpan is always deferred, while DateTime is deferred only when ExpandNested is
            // set.
            if ((this.m_expandNested && (type == typeof(DateTime))) || (type == typeof(TimeSpan)))
            {
                isDeferred = true;
            }
            return type;
        }

        private Type ClassifyProperty(PSPropertyInfo property)
        {
            bool isDeferred;
            bool isFlag;
            Type type = this.GetPropertyType(property, out isDeferred, out isFlag);
            if (type == null)
            {
                return null;
            }
            if (isDeferred)
            {
                if (isFlag)
                {
                    // A deferred flag property is dropped unless named in the explicit list.
                    if ((this.m_properties == null) || !this.m_properties.Contains(property.Name))
                    {
                        return null;
                    }
                }
                if (AppHelpers.IsIntegralType(type))
                {
                    if (this.m_integralColumns == null)
                    {
                        this.m_integralColumns = new List<ColumnDefinition>();
                    }
                    this.m_integralColumns.Add(new ColumnDefinition(property, type));
                    this.m_hasIntegral = true;
                }
                else
                {
                    if (this.m_otherColumns == null)
                    {
                        this.m_otherColumns = new List<ColumnDefinition>();
                    }
                    this.m_otherColumns.Add(new ColumnDefinition(property, type));
                }
                // Deferred columns return null so IsPropertySelected does not offer them now.
                return null;
            }
            if (!this.m_hasNumeric)
            {
                // Latches to true once any immediate numeric column is seen, which suppresses
                // every deferred column later.
                this.m_hasNumeric = AppHelpers.IsNumericType(type);
            }
            return type;
        }

        public bool IsPropertySelected(PSObject obj)
        {
            bool isDeferred;
            bool isFlag;
            if ((this.m_properties != null) && (this.m_properties.Count != 0))
            {
                foreach (string name in this.m_properties)
                {
                    PSPropertyInfo info = obj.Properties[name];
                    if (info == null)
                    {
                        ScriptSettings script = null;
                        if (this.m_scripts != null)
                        {
                            script = (ScriptSettings) this.m_scripts[name];
                        }
                        if (script == null)
                        {
                            // A listed name that is neither on the object nor in the scripts is an
                            // error, not a skip.
                            throw new Exception(string.Format(Resources.PropertyNotFound, name));
                        }
                        if (!this.m_filter.Invoke(this, new ColumnDefinition(name, script)))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        Type type = this.GetPropertyType(info, out isDeferred, out isFlag);
                        // Properties whose type cannot be resolved are silently skipped rather
                        // than offered.
                        if ((type != null) && !this.m_filter.Invoke(this, new ColumnDefinition(info, type)))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            bool found = false;
            PSPropertyInfo first = null;
            foreach (PSPropertyInfo property in obj.Properties)
            {
                if (first == null)
                {
                    first = property;
                }
                Type propertyType = this.ClassifyProperty(property);
                if (propertyType != null)
                {
                    found = true;
                    if (!this.m_filter.Invoke(this, new ColumnDefinition(property, propertyType)))
                    {
                        return false;
                    }
                }
            }
            // If no property qualified, the first property is offered with a null type; an object
            // with no properties yields true without any call.
            if (!found && (first != null))
            {
                return this.m_filter.Invoke(this, new ColumnDefinition(first, null));
            }
            return true;
        }

        public bool ProcessProperties()
        {
            // Integral deferred columns are tried before the others.
            if (!this.m_hasNumeric && (this.m_integralColumns != null))
            {
                foreach (ColumnDefinition column in this.m_integralColumns)
                {
                    if (!this.m_filter.Invoke(this, column))
                    {
                        return false;
                    }
                }
                // Reaching here means at least one integral column was queued, so m_hasIntegral is
                // true and the second block is skipped.
                this.m_hasNumeric = this.m_hasIntegral;
            }
            if (!this.m_hasNumeric && (this.m_otherColumns != null))
            {
                foreach (ColumnDefinition column in this.m_otherColumns)
                {
                    if (!this.m_filter.Invoke(this, column))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private bool TryResolveValueType(PSPropertyInfo property, ref Type type)
        {
            try
            {
                object value = property.Value;
                if (value == null)
                {
                    return false;
                }
                // Example: a value "42" with m_numericNames null parses as 42.0 and the type
                // becomes double, even though the value is a string.
                if ((this.m_numericNames == null) || this.m_numericNames.Contains(property.Name.ToLowerInvariant()))
                {
                    double number;
                    if (double.TryParse(property.Value.ToString(), out number))
                    {
                        type = typeof(double);
                        return true;
                    }
                }
                // Wrapped values are unwrapped so the type reflects the underlying object, not
                // PSObject.
                PSObject psObject = value as PSObject;
                if ((psObject != null) && (psObject.BaseObject != null))
                {
                    value = psObject.BaseObject;
                }
                type = value.GetType();
                return true;
            }
            catch
            {
                // Exceptions from reading the value are swallowed and treated as an unresolved
                // type.
                return false;
            }
        }

        /// <summary>
        /// Set before IsPropertySelected so DateTime properties are deferred rather than offered
        /// immediately.
        /// </summary>
        internal bool ExpandNested
        {
            get
            {
                return this.m_expandNested;
            }
            set
            {
                this.m_expandNested = value;
            }
        }
    }
}
