/*
 * Describes one typed parameter: its name and display name, declared Type, default and current
 * values, optional predefined choices, range, group and prompt mode. CurrentValue falls back to
 * the default when no value has been set. When DefaultIsAmbient is true, the default is a key that
 * a ParameterHelper resolves into a live value. ChangeValue records a new value and counts real
 * changes in Age, and ParseValue and ToString convert between text and values. Serialize reads or
 * writes everything through an IPersistWrapper, with values stored as invariant-culture text.
 */
namespace ValnoVo.Data
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    public class Parameter : IPersistableWrapper
    {
        private object m_defaultValue;
        /// <summary>
        /// Null means no value has been set; CurrentValue then falls back to the default.
        /// </summary>
        private object m_currentValue;
        /// <summary>
        /// Created lazily, and only when an ambient default has to be resolved.
        /// </summary>
        private ParameterHelper m_helper;
        public string Name;
        public string DisplayName;
        public Type Type;
        public List<PredefinedItem> PredefinedItems;
        public bool PredefinedOnly;
        public ParameterPrompt Prompt;
        public RangeStyle RangeStyle;
        public ParameterSource Source;
        /// <summary>
        /// Incremented by ChangeValue only when the value actually changes.
        /// </summary>
        public int Age;
        /// <summary>
        /// When true, m_defaultValue holds an ambient key string rather than a typed value.
        /// </summary>
        public bool DefaultIsAmbient;
        private string m_group;
        private object m_min;
        private object m_max;
        private object m_previousValue;

        public Parameter()
        {
            // Prompt starts as FirstTime, and the other constructors chain here.
            this.Prompt = ParameterPrompt.FirstTime;
        }

        public Parameter(string name, Type type)
            : this()
        {
            this.Name = name;
            this.DisplayName = name;
            if (!string.IsNullOrEmpty(name))
            {
                // Only the first character is upper-cased, so "count" becomes "Count" and the rest
                // is kept as is.
                string str = name.Substring(0, 1).ToUpper();
                if (name.Length > 1)
                {
                    str = str + name.Substring(1);
                }
                this.DisplayName = str;
            }
            this.Type = type;
            // Each listed type gets a zero-like default of its exact boxed type, so Equals against
            // parsed values of that type can match; types not listed keep a null default.
            if (type == typeof(string))
            {
                this.m_defaultValue = "";
            }
            else if (type == typeof(int))
            {
                this.m_defaultValue = 0;
            }
            else if (type == typeof(short))
            {
                this.m_defaultValue = (short)0;
            }
            else if (type == typeof(long))
            {
                this.m_defaultValue = (long)0;
            }
            else if (type == typeof(byte))
            {
                this.m_defaultValue = (byte)0;
            }
            else if (type == typeof(bool))
            {
                this.m_defaultValue = false;
            }
            else if (type == typeof(double))
            {
                this.m_defaultValue = 0.0;
            }
            else if (type == typeof(DateTime))
            {
                // The date is captured once at construction and not re-read.
                this.m_defaultValue = DateTime.Today;
            }
        }

        public Parameter(string name, Type type, object value)
            : this(name, type)
        {
            // The current value is set directly, without touching Age or Source.
            this.m_currentValue = value;
        }

        public object DefaultValue
        {
            get
            {
                return this.m_defaultValue;
            }
            set
            {
                this.m_defaultValue = value;
            }
        }

        public object CurrentValue
        {
            get
            {
                // When nothing has been set and the default is ambient, the stored key (for
                // example "Today") is resolved on every read, so successive reads can return
                // different values.
                if (this.m_currentValue == null)
                {
                    if (this.DefaultIsAmbient)
                    {
                        if (this.m_helper == null)
                        {
                            this.m_helper = ParameterHelper.FromParameter(this);
                        }
                        return this.m_helper.ValueFromAmbient(this.m_defaultValue.ToString());
                    }
                    return this.m_defaultValue;
                }
                return this.m_currentValue;
            }
        }

        public object PreviousValue
        {
            get
            {
                return this.m_previousValue;
            }
            set
            {
                this.m_previousValue = value;
            }
        }

        /// <summary>
        /// Equality uses Equals, with null treated as equal to null. Age rises only on a real
        /// change, but Source is overwritten either way.
        /// </summary>
        public void ChangeValue(object value, ParameterSource source)
        {
            bool unchanged = false;
            if (value == null)
            {
                unchanged = this.m_currentValue == null;
            }
            else
            {
                unchanged = value.Equals(this.m_currentValue);
            }
            if (!unchanged)
            {
                this.m_currentValue = value;
                this.Age++;
            }
            this.Source = source;
        }

        /// <summary>
        /// Returns null for types it does not list, and lets Parse
        /// exceptions escape on bad text.
        /// </summary>
        public object ParseValue(string text, bool invariant)
        {
            Type type = this.Type;
            IFormatProvider provider = invariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
            if (type == typeof(int))
            {
                return int.Parse(text, provider);
            }
            if (type == typeof(float))
            {
                return float.Parse(text, provider);
            }
            if (type == typeof(double))
            {
                return double.Parse(text, provider);
            }
            if (type == typeof(long))
            {
                return long.Parse(text, provider);
            }
            if (type == typeof(short))
            {
                return short.Parse(text, provider);
            }
            if (type == typeof(byte))
            {
                return byte.Parse(text, provider);
            }
            if (type == typeof(DateTime))
            {
                return DateTime.Parse(text, provider);
            }
            if (type == typeof(bool))
            {
                // bool.Parse takes no format provider.
                return bool.Parse(text);
            }
            if (type == typeof(string))
            {
                return text;
            }
            return null;
        }

        /// <summary>
        /// IFormattable values such as numbers and dates are formatted with the chosen culture and
        /// the general format; other values use plain ToString, and null gives null.
        /// </summary>
        public string ToString(object value, bool invariant)
        {
            if (value == null)
            {
                return null;
            }
            IFormatProvider provider = invariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
            IFormattable arg = value as IFormattable;
            if (arg != null)
            {
                return arg.ToString(null, provider);
            }
            return value.ToString();
        }

        public string ToString(bool invariant)
        {
            return this.ToString(this.CurrentValue, invariant);
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Never returns null: an unset group reads as an empty string.
        /// </summary>
        public string Group
        {
            get
            {
                if (this.m_group != null)
                {
                    return this.m_group;
                }
                return "";
            }
            set
            {
                this.m_group = value;
            }
        }

        public object Min
        {
            get
            {
                return this.m_min;
            }
            set
            {
                this.m_min = value;
            }
        }

        public object Max
        {
            get
            {
                return this.m_max;
            }
            set
            {
                this.m_max = value;
            }
        }

        /// <summary>
        /// Round-trips one value. On save it is written as invariant text. On load, a null or empty
        /// string leaves the value untouched; an ambient value is kept as the raw key string; any
        /// other value is parsed with the invariant culture and marks the parameter as
        /// Personalized.
        /// </summary>
        private void SerializeValue(bool saving, IPersistWrapper pers, string name, ref object value, bool isAmbient)
        {
            string str = null;
            if (saving)
            {
                str = this.ToString(value, true);
            }
            pers.Serialize(name, ref str);
            if (!saving && !string.IsNullOrEmpty(str))
            {
                if (isAmbient)
                {
                    value = str;
                }
                else
                {
                    value = this.ParseValue(str, true);
                    this.Source = ParameterSource.Personalized;
                }
            }
        }

        /// <summary>
        /// Type is read before any value, and DefaultIsAmbient is read before DefaultValue, because
        /// SerializeValue needs both to parse; reordering these steps would parse with a stale type
        /// or flag.
        /// </summary>
        void IPersistableWrapper.Serialize(bool saving, IPersistWrapper pers)
        {
            pers.Serialize("Name", ref this.Name);
            string strValue = saving ? this.Type.FullName : "";
            pers.Serialize("Type", ref strValue);
            if (!saving)
            {
                // Type.GetType returns null for a name it cannot resolve, and ParseValue then
                // returns null for every value.
                this.Type = Type.GetType(strValue);
            }
            pers.Serialize("PredefinedOnly", ref this.PredefinedOnly, false);
            pers.Serialize("DefaultIsAmbient", ref this.DefaultIsAmbient, false);
            this.SerializeValue(saving, pers, "DefaultValue", ref this.m_defaultValue, this.DefaultIsAmbient);
            if (!saving && this.DefaultIsAmbient)
            {
                string defaultKey = this.m_defaultValue as string;
                if (defaultKey != null)
                {
                    // Loaded ambient keys have spaces turned into underscores, so "Current Year"
                    // matches the helper key "Current_Year".
                    this.m_defaultValue = defaultKey.Replace(' ', '_');
                }
            }
            Utils.SerializeList<PredefinedItem>("PredefinedItems", "PredefinedItem", saving, pers, ref this.PredefinedItems);
            this.Prompt = (ParameterPrompt)pers.Serialize("PromptMode", (Enum) this.Prompt, (Enum) ParameterPrompt.FirstTime);
            pers.Serialize("DisplayName", ref this.DisplayName);
            pers.Serialize("Group", ref this.m_group);
            // The current value is persisted only when the wrapper carries the Personalization
            // flag.
            if ((pers.Flags & PersWrapperFlags.Personalization) != PersWrapperFlags.None)
            {
                this.SerializeValue(saving, pers, "CurrentValue", ref this.m_currentValue, false);
            }
            this.SerializeValue(saving, pers, "Min", ref this.m_min, false);
            this.SerializeValue(saving, pers, "Max", ref this.m_max, false);
        }
    }
}
