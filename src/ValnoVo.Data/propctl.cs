/*
 * Defines the base for pages hosted by an IPropertySheet and a data-source variant that adds
 * identity and images. A page hands over its UI through BuildContent, its button masks through
 * Buttons and its successor through GetNext. AddPages is how a sheet collects pages.
 */
using System.Windows.Forms;
using System.Drawing;

namespace ValnoVo.Data
{
    public abstract class PropertyPage
    {
        public abstract Control BuildContent();

        IPropertySheet m_propSheet;

        /// <summary>
        /// Keeps the sheet reference out of XML serialization of the page.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public IPropertySheet PropertySheet
        {
            get
            {
                return m_propSheet;
            }
            set
            {
                m_propSheet = value;
            }
        }

        /// <summary>
        /// Each out value is a mask of combined PSWIZB bits.
        /// </summary>
        public abstract void Buttons(out PSWIZB visibleButton, out PSWIZB enabledButtons);
        public abstract Size Size { get; }

        public virtual string HeaderTitle
        {
            get
            {
                return null;
            }
        }

        public virtual string HeaderSubtitle
        {
            get
            {
                return null;
            }
        }

        public abstract int GetNext(); // for wizard page. -1 if you wish to complete the wizard

        public virtual Control QueryFocus
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// By default adds only this page; an override may add several pages or none.
        /// </summary>
        public virtual void AddPages(IPropertySheet propSheet)
        {
            propSheet.AddPage(this);
        }
    }

    /// <summary>
    /// Adds the name, description, images and source type name that describe a data source.
    /// </summary>
    public abstract class DataSourceItemPage : PropertyPage
    {
        public abstract string Name   { get; }
        public abstract string Text   { get; }

        public abstract Image Image         { get; }
        public abstract Image ImageDisabled { get; }

        public abstract string SourceTypeName { get; }
    }
}
