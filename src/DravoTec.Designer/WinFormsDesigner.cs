using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DravoTec.Designer {
	/// <summary>
	/// The control designer of the Windows Forms chart (named by the chart's Designer attribute).
	/// It hands its verbs and smart-tag lists to a ChartDesigner, and gives the chart's adornment,
	/// gallery and palette properties the designer's drop-down editor.
	/// </summary>
	public class WinFormsDesigner : ControlDesigner {
		/// <summary>
		/// Properties edited through ExternalEditor (it picks the drop-down by property name).
		/// </summary>
		static readonly string[] externalEditorProperties = { "Background", "Border", "Gallery", "Palette" };

		IExternalDesigner chartDesigner;

		public WinFormsDesigner() {
		}

		public override void Initialize(IComponent component) {
			try {
				base.Initialize(component);
			}
			catch (NotSupportedException) {
				// Mono's ControlDesigner.Initialize names the control through its Text, which the
				// chart refuses (titles go through Titles); the rest of that set-up is done here.
				CompleteControlDesignerSetup();
			}
			chartDesigner = new ChartDesigner();
			chartDesigner.Designer = this;
			chartDesigner.Component = component;
		}

		/// <summary>
		/// The helper that holds this designer's verbs and smart-tag items.
		/// </summary>
		public IExternalDesigner ExternalDesigner {
			get { return chartDesigner; }
		}

		/// <summary>The chart's wizard (kept between showings) goes with the designer.</summary>
		protected override void Dispose(bool disposing) {
			if (disposing && chartDesigner != null)
				((ChartDesigner)chartDesigner).WizardHandler.DisposeWizard();
			base.Dispose(disposing);
		}

		public override DesignerVerbCollection Verbs {
			get { return chartDesigner.Verbs; }
		}

		public override DesignerActionListCollection ActionLists {
			get { return chartDesigner.GetActionLists(base.ActionLists); }
		}

		/// <summary>
		/// What Mono's ControlDesigner.Initialize does after naming the control: routes the
		/// control's messages through this designer and starts the design-time shadow values.
		/// </summary>
		void CompleteControlDesignerSetup() {
			BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
			FieldInfo routerField = typeof(ControlDesigner).GetField("_messageRouter", flags);
			Type routerType = typeof(ControlDesigner).Assembly.GetType("System.Windows.Forms.Design.WndProcRouter");
			if (routerField != null && routerType != null) {
				object router = Activator.CreateInstance(routerType, flags, null, new object[] { Control, this }, null);
				routerField.SetValue(this, router);
				Control.WindowTarget = (IWindowTarget)router;
			}
			ShadowProperties["Visible"] = true;
			ShadowProperties["Enabled"] = true;
			ShadowProperties["Locked"] = false;
			ShadowProperties["AllowDrop"] = false;
			Control.Enabled = true;
			Control.Visible = true;
			Control.AllowDrop = false;
			if (Control.IsHandleCreated)
				OnCreateHandle();
		}

		protected override void PreFilterProperties(IDictionary properties) {
			base.PreFilterProperties(properties);
			Attribute[] editor = new Attribute[] { new EditorAttribute(typeof(ExternalEditor), typeof(UITypeEditor)) };
			foreach (string name in externalEditorProperties) {
				if (properties.Contains(name))
					ChartHelpers.ReplacePropertyWithAttributes(name, Component, properties, null, ScanOptions.Tertiary, editor);
			}
		}
	}
}
