/*
 * Holds small helpers for the configuration UI. SettingsContext carries a title, tag and string
 * map alongside a GlobalInfo. RefreshIntervalText turns a TimeSpan into readable text built from
 * resource strings. ComponentSite places a component in a DesignerHost. It answers
 * IDictionaryService requests itself through a lazily created Hashtable and passes all other
 * service requests to the host.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using ValnoVo.Data;
using ValnoVo.Types;
using System.Collections.Generic;
using System.Management.Automation;
using System.Windows.Forms.Design;

namespace ValnoVo.Configuration
{
    class SettingsContext
    {
        public string title;
        public object tag;
        private GlobalInfo m_info;
        /// <summary>
        /// Not set by the constructor, so this stays null until a caller assigns it.
        /// </summary>
        public Dictionary<string, string> values;
        public SettingsContext(GlobalInfo info)
        {
            title = null;
            tag = null;
            m_info = info;
        }

        public GlobalInfo GetSettings()
        {
            return m_info;
        }
    }
    class RefreshIntervalText
    {
        private TimeSpan m_refreshInterval;
        public RefreshIntervalText(TimeSpan refreshInterval)
        {
            m_refreshInterval = refreshInterval;
        }
        public TimeSpan GetInterval()
        {
            return m_refreshInterval;
        }
        /// <summary>
        /// The separator argument only decides whether a leading space is added, which happens once
        /// some text already exists. A count above 1 switches to the plural key, for example
        /// "Minute" becomes "Minutes".
        /// </summary>
        static private string Format(int components, string key, string separator)
        {
            string prefix = String.IsNullOrEmpty(separator) ? String.Empty : " ";
            if (components > 1) key += "s";
            return string.Format("{0}{1} {2}", prefix, components, Resources.ResourceManager.GetString(key));
        }
        public override string ToString()
        {
            // A zero interval has its own resource text instead of an empty string.
            if (m_refreshInterval == System.TimeSpan.Zero) return Resources.DoNotRefresh;
            string final = string.Empty;
            // Only the Hours, Minutes and Seconds components are read. For 1h 30m the result is "1
            // " plus the Hour text, then " 30 " plus the Minutes text. Zero parts are skipped.
            if (m_refreshInterval.Hours > 0)
            {
                final = Format(m_refreshInterval.Hours, "Hour", final);
            }
            if (m_refreshInterval.Minutes > 0)
            {
                final += Format(m_refreshInterval.Minutes, "Minute", final);
            }
            if (m_refreshInterval.Seconds > 0)
            {
                final += Format(m_refreshInterval.Seconds, "Second", final);
            }
            return final;
        }
    }
    class ComponentSite : ISite, IDictionaryService, IDesignModeFlag
    {
        Component m_component;
        string m_name;
        Hashtable m_hashTable;
        DesignerHost m_container;
        IServiceProvider m_provider;
        bool m_designmode;
        public ComponentSite(Component component, string name, DesignerHost container)
        {
            m_component = component;
            m_name = name;
            m_container = container;
            // The host serves as both the container and the fallback service provider.
            m_provider = container;
            // The site starts in design mode; IDesignModeFlag can change that later.
            m_designmode = true;
        }
        IComponent ISite.Component
        {
            get
            {
                return m_component;
            }
        }
        IContainer ISite.Container
        {
            get
            {
                return m_container;
            }
        }
        bool ISite.DesignMode
        {
            get
            {
                return m_designmode;
            }
        }
        string ISite.Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }
        object IServiceProvider.GetService(Type serviceType)
        {
            // Requests for IDictionaryService resolve to this site. Every other type is passed to
            // the host.
            if (serviceType == typeof(System.ComponentModel.Design.IDictionaryService)) return this;
            return m_provider.GetService(serviceType);
        }

        #region IDictionaryService Members

        public object GetKey(object value)
        {
            if (m_hashTable == null) return null;
            return Lookup(value);
        }

        /// <summary>
        /// This is a linear scan using == on object, so it matches by reference and returns the
        /// first key found in the Hashtable's unspecified order.
        /// </summary>
        private object Lookup(object value)
        {
            IDictionaryEnumerator en = m_hashTable.GetEnumerator();
            while (en.MoveNext())
            {
                if (en.Value == value) return en.Key;
            }
            return null;
        }

        public object GetValue(object key)
        {
            if (m_hashTable == null) return null;
            return m_hashTable[key];
        }

        public void SetValue(object key, object value)
        {
            // The table is created on first write, so reads before any write return null.
            if (m_hashTable == null) m_hashTable = new Hashtable();
            // Setting null removes the key, so a null value is never stored.
            if (value == null)
            {
                m_hashTable.Remove(key);
                return;
            }
            m_hashTable[key]=value;
        }

        #endregion

        #region IDesignModeFlag Members

        bool IDesignModeFlag.DesignMode
        {
            get
            {
                return this.m_designmode;
            }
            set
            {
                this.m_designmode = value;
            }
        }
        #endregion
    }
}
