/*
 * Windows Forms designer for gauge controls that hands its verbs and the Template setting to a
 * GaugeDesignerHelper created in Initialize. Initialize must run before Verbs or Template are
 * used, since both go through that helper. PreFilterProperties adds a Template property declared
 * on this designer, so the property grid reads and writes it through the helper.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DravoTec.Designer.Gauge.Services;

namespace DravoTec.Designer.Gauge
{
    public class WinFormsGaugeControlDesigner : ControlDesigner
    {
        private GaugeDesignerHelper actions;

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            this.actions = new GaugeDesignerHelper(component);
        }

        public override DesignerVerbCollection Verbs
        {
            get
            {
                DesignerVerbCollection verbs = new DesignerVerbCollection();
                // The verb collection is rebuilt from the helper on every read.
                actions.AppendVerbs(verbs);

                return verbs;
            }
        }

        [TypeConverter(typeof(GaugeTemplateConverter)), DefaultValue((string)null)]
        public IComponent Template
        {
            set { actions.Template = value; }
            get { return actions.Template; }
        }
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);
            // Sets the Template entry to a descriptor for this designer's own property, so grid
            // edits go to actions.Template.
            properties["Template"] = TypeDescriptor.CreateProperty(typeof(WinFormsGaugeControlDesigner), "Template", typeof(IComponent), new System.Attribute[0]);
        }
    }
}
