/*
 * Gives a component a site inside a DesignerHost, which acts as both its container and its
 * fallback service provider. Requests for IDictionaryService are answered by the site itself from
 * a Hashtable created on first write, and every other request goes to the host. The design-mode
 * flag starts true, ISwitchable can switch it, and ISite.DesignMode reports that same flag.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.ComponentModel.Design;

namespace ValnoVo.Configuration
{
    class DesignSite : ISite, IDictionaryService, ISwitchable
    {
        private Component component;
        private string name;
        /// <summary>
        /// Stays null until the first SetValue, so lookups before any write return null without
        /// allocating.
        /// </summary>
        private Hashtable dictionary;
        private DesignerHost host;
        private IServiceProvider serviceProvider;
        private bool designMode;

        public DesignSite(Component siteComponent, string siteName, DesignerHost designerHost)
        {
            component = siteComponent;
            name = siteName;
            host = designerHost;
            // The same host object fills both roles, so it must implement IContainer and
            // IServiceProvider.
            serviceProvider = designerHost;
            this.designMode = true;
        }

        IComponent ISite.Component
        {
            get { return component; }
        }

        IContainer ISite.Container
        {
            get { return host; }
        }

        bool ISite.DesignMode
        {
            get { return this.designMode; }
        }

        string ISite.Name
        {
            get { return name; }
            set { name = value; }
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == typeof(IDictionaryService))
            {
                // Checked before delegating, so a dictionary service offered by the host is never
                // reached through this site.
                return this;
            }

            return serviceProvider.GetService(serviceType);
        }

        public object GetKey(object value)
        {
            if (dictionary == null)
            {
                return null;
            }

            return this.FindKey(value);
        }

        private object FindKey(object value)
        {
            IDictionaryEnumerator enumerator;

            // Linear scan using ==, which on object compares references: an equal but distinct
            // boxed value or string is not matched. With duplicate values the first one enumerated
            // wins, and Hashtable order is not defined.
            for (enumerator = dictionary.GetEnumerator(); enumerator.MoveNext(); )
            {
                if (enumerator.Value == value)
                {
                    return enumerator.Key;
                }
            }

            return null;
        }

        public object GetValue(object key)
        {
            if (dictionary == null)
            {
                return null;
            }

            return dictionary[key];
        }

        public void SetValue(object key, object value)
        {
            if (dictionary == null)
            {
                dictionary = new Hashtable();
            }

            // A null value removes the key instead of storing null, so GetValue returns null in
            // both cases.
            if (value == null)
            {
                dictionary.Remove(key);
                return;
            }

            dictionary[key] = value;
        }

        bool ISwitchable.IsOn
        {
            get { return this.designMode; }
            set { this.designMode = value; }
        }
    }
}
