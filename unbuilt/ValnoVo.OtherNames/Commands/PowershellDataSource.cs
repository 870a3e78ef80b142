/*
 * Decides which properties of pipeline PSObjects become typed data columns. A ColumnDefinition is
 * either a PSPropertyInfo with its value type or a named script expression typed as double or
 * string. PropertyWalker hands each candidate column to a ColumnVisitor, which returns false to
 * stop the walk. Properties with a clear type are passed on at once. Those needing a second look,
 * such as object-typed, 64-bit integer, or PS-prefixed note properties, are collected for
 * ProcessDeferredColumns, called after the objects. When built from a BaseInfo, the visitor is
 * SetValueField, which picks BaseInfo's value field.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Management.Automation;
using ValnoVo.DesignHelper;

namespace ValnoVo.Commands
{
    class ColumnDefinition {
        public PSPropertyInfo Property;
        public Type ValueType;
        public string Name;
        public ScriptBlock Script;
        
        public ColumnDefinition(PSPropertyInfo propInfo, Type colType)
        {
            this.Property = propInfo;
            this.ValueType = colType;
        }

        /// <summary>
        /// Column computed by a script instead of read from a property. Property stays null, and
        /// the type is double when the expression is numeric and string otherwise.
        /// </summary>
        public ColumnDefinition(string propertyName, ScriptExpression fld)
        {
            this.Name = propertyName;
            this.Script = fld.Script;
            this.ValueType = (fld.IsNumber) ? typeof(double) : typeof(string);
        }
    }

    class PropertyWalker
    {
        /// <summary>
        /// Deferred columns whose type IsAnyNumericType accepts. Both lists grow with every
        /// processed object, so one property seen on several objects is added once per object.
        /// </summary>
        private List<ColumnDefinition> m_stringProperties;
        private List<ColumnDefinition> m_nonStringProperties;
        /// <summary>
        /// Becomes true once a property with a basic numeric type is passed on directly. While it
        /// is false, ProcessDeferredColumns offers deferred columns.
        /// </summary>
        private bool m_canCreateNumeric;
        /// <summary>
        /// Set whenever a column is added to m_stringProperties, so it is true exactly when that
        /// list is non-null.
        /// </summary>
        private bool m_hasNonNumericProperty;
        private StringCollection m_dynamicFields;
        private StringCollection m_supportedTypes;

        private ColumnVisitor m_enumDelegate;
        private BaseInfo m_baseInfo;
        /// <summary>
        /// Looked up by name with Find when a requested dynamic field is not a property of the
        /// object, and cast to ScriptExpression.
        /// </summary>
        private CredentialCache m_expressions;

        /// <summary>
        /// Flag exposed through Get/SetUseDateValues and read by GetPropertyType when classifying
        /// DateTime values.
        /// </summary>
        private bool m_iso8601;

        public PropertyWalker(CredentialCache expressions, StringCollection dynamicFields, StringCollection supportedTypes, ColumnVisitor enumDelegate)
        {
            m_dynamicFields = dynamicFields;
            m_supportedTypes = supportedTypes;
            m_enumDelegate = enumDelegate;
            m_expressions = expressions;
        }

        public PropertyWalker(BaseInfo baseInfo)
        {
            m_baseInfo = baseInfo;
            // This constructor leaves m_dynamicFields null, so only property-based columns, never
            // expression columns, reach SetValueField.
            m_enumDelegate = new ColumnVisitor(SetValueField);
        }

        internal bool GetUseDateValues()
        {
            return m_iso8601;
        }

        internal void SetUseDateValues(bool value)
        {
            m_iso8601 = value;
        }

        private bool SetValueField(object sender, ColumnDefinition column)
        {
            // Records the column as the only value field and returns false for numeric types. The
            // walk therefore stops at the first numeric column, and if none is numeric the last
            // one offered stays.
            bool isNumeric = Helpers.IsAnyNumericType(column.ValueType);
            m_baseInfo.m_valueFields = new string[] { column.Property.Name };
            return !isNumeric;
        }

        /// <summary>
        /// Passes the columns found in the PSObject to the column visitor.
        /// </summary>
        /// <param name="psObject"></param>
        /// <returns>False - the visitor asked to stop further processing. True - we are done and can proceed to next PSObject</returns>
        public bool ProcessObject(PSObject psObject)
        {
            // With dynamic fields, only the named properties are considered, in list order. A
            // missing property falls back to a script expression, and if there is none, an
            // exception carrying the PropertyNotFound message is thrown. A property whose type
            // cannot be determined is skipped without error.
            if (m_dynamicFields != null && m_dynamicFields.Count != 0)
            {
                foreach (string name in m_dynamicFields)
                {
                    PSPropertyInfo propInfo = psObject.Properties[name];
                    if (propInfo == null)
                    {
                        if (m_expressions != null)
                        {
                            ScriptExpression expression = (ScriptExpression) m_expressions.Find(name);
                            if (expression != null)
                            {
                                if (m_enumDelegate(this, new ColumnDefinition(name, expression)))
                                {
                                    continue;
                                }
                                return false;
                            }
                        }
                        throw new Exception(string.Format(PresenterResources.PropertyNotFound, name));
                    }

                    bool checkType;
                    bool couldBeNumber;
                    Type objType = GetPropertyType(propInfo, out checkType, out couldBeNumber);
                    if (objType != null && !m_enumDelegate(this, new ColumnDefinition(propInfo, objType)))
                    {
                        return false;
                    }
                }
            }
            else
            {
                bool found = false;
                PSPropertyInfo firstProperty = null;
                // Without dynamic fields, every property is examined. Properties with a clear
                // supported type are offered at once, and the rest are deferred or dropped by
                // GetTypeIfSupported.
                foreach (PSPropertyInfo propInfo in psObject.Properties)
                {
                    if (firstProperty == null)
                    {
                        firstProperty = propInfo;
                    }
                    Type objType = GetTypeIfSupported(propInfo);
                    if (objType != null)
                    {
                        found = true;
                        if (!m_enumDelegate(this, new ColumnDefinition(propInfo, objType)))
                        {
                            return false;
                        }
                    }
                }
                // When no property was offered, the first one is offered with a null ValueType, so
                // the visitor must accept a column without a type.
                if (!found && firstProperty != null && !m_enumDelegate(this, new ColumnDefinition(firstProperty, null)))
                {
                    return false;
                }
            }
            return true;
        }

        public bool ProcessDeferredColumns()
        {
            // Deferred numeric columns are offered only when no basic numeric column was found
            // directly. Afterwards m_canCreateNumeric becomes true whenever that list existed, so
            // the other list is offered only when no numeric column was deferred. Example: Name
            // (string) and Size (Int64); Size is deferred, no basic numeric is seen, Size is
            // offered here, and the other list is skipped.
            if (!m_canCreateNumeric && m_stringProperties != null)
            {
                foreach (ColumnDefinition data in m_stringProperties)
                {
                    if (!m_enumDelegate(this, data))
                    {
                        return false;
                    }
                }
                m_canCreateNumeric = m_hasNonNumericProperty;
            }

            if (!m_canCreateNumeric && m_nonStringProperties != null)
            {
                foreach (ColumnDefinition data in m_nonStringProperties)
                {
                    if (!m_enumDelegate(this, data))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Infers a type from the current value. The value is null-checked, and exceptions raised
        /// while reading or converting it give false. If there is no supported-type filter, or the
        /// lower-cased name is in it, a value whose text parses as a double in the current culture
        /// gives double, so "42" becomes double. Otherwise the runtime type of the value is used,
        /// unwrapped from PSObject.
        /// </summary>
        private bool FillIfCanCreateNumeric(PSPropertyInfo propInfo, ref Type objType)
        {
            try
            {
                object propValue = propInfo.Value;
                if (propValue != null)
                {
                    double num;
                    // StringCollection.Contains is case-sensitive, so entries in m_supportedTypes
                    // must be lower case to match.
                    if (m_supportedTypes == null || m_supportedTypes.Contains(propInfo.Name.ToLowerInvariant()))
                    {
                        if (double.TryParse(propInfo.Value.ToString(), out num))
                        {
                            objType = typeof(double);
                            return true;
                        }
                    }

                    PSObject baseWrapper = propValue as PSObject;
                    if (baseWrapper != null)
                    {
                        if (baseWrapper.BaseObject != null)
                            propValue = baseWrapper.BaseObject;
                    }

                    objType = propValue.GetType();
                    return true;
                    
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns a type only for columns to offer now. Flagged properties that could be numbers
        /// are dropped unless named in m_dynamicFields. In the ProcessObject branch that calls this
        /// method, that list is null or empty, so they are always dropped. Other flagged properties
        /// go to one of the deferred lists, and null is returned.
        /// </summary>
        private Type GetTypeIfSupported(PSPropertyInfo propInfo)
        {
            bool checkType;
            bool couldBeNumber;
            Type objType = GetPropertyType(propInfo, out checkType, out couldBeNumber);
            if (objType == null)
            {
                return null;
            }

            if (checkType)
            {
                if (couldBeNumber)
                {
                    if (m_dynamicFields == null || !m_dynamicFields.Contains(propInfo.Name))
                    {
                        return null;
                    }
                }
                if (Helpers.IsAnyNumericType(objType))
                {
                    if (m_stringProperties == null)
                    {
                        m_stringProperties = new List<ColumnDefinition>();
                    }
                    m_stringProperties.Add(new ColumnDefinition(propInfo, objType));
                    m_hasNonNumericProperty = true;
                }
                else
                {
                    if (m_nonStringProperties == null)
                    {
                        m_nonStringProperties = new List<ColumnDefinition>();
                    }
                    m_nonStringProperties.Add(new ColumnDefinition(propInfo, objType));
                }
                return null;
            }

            if (!m_canCreateNumeric)
            {
                // Once set to true, it stays true for later properties and objects.
                m_canCreateNumeric = Helpers.IsBasicNumericType(objType);
            }
            return objType;
        }

        /// <summary>
        /// checkType marks a property for deferral, and couldBeNumber marks a flagged one that is
        /// dropped when not requested by name. A declared type that cannot be resolved is inferred
        /// from the value, but only for note properties; other members then return null.
        /// </summary>
        private Type GetPropertyType(PSPropertyInfo propInfo, out bool checkType, out bool couldBeNumber)
        {
            checkType = false;
            couldBeNumber = false;

            String name = propInfo.Name;
            Type objType = Type.GetType(propInfo.TypeNameOfValue);

            if (objType == null)
            {
                if (propInfo.MemberType != PSMemberTypes.NoteProperty || !FillIfCanCreateNumeric(propInfo, ref objType))
                {
                    return null;
                }
            }

            // Boolean and enum values are marked because they can also be read as numbers.
            couldBeNumber = (objType == typeof(System.Boolean) || objType.IsEnum);

            if (objType == typeof(object))
            {
                checkType = true;
            }

            // Note properties whose names start with "PS", as PowerShell adds to many objects, are
            // flagged and marked as possible numbers, so they are dropped when not requested.
            if ((propInfo.MemberType == PSMemberTypes.NoteProperty) && (name.StartsWith("PS")))
            {
                checkType = true;
                couldBeNumber = true;
            }

            if (propInfo.MemberType == PSMemberTypes.ScriptProperty)
            {
                // For script properties the value may replace the declared type, for example with
                // double when its text parses as a number. The boolean result is not used.
                FillIfCanCreateNumeric(propInfo, ref objType);
            }

            if ((objType == typeof(Int64)) || (objType == typeof(UInt64)))
            {
                checkType = true;
            }

            if (m_iso8601 && (objType == typeof(DateTime)) || (objType == typeof(TimeSpan)))
            {
                checkType = true;
            }

            return objType;
        }
    }
}
