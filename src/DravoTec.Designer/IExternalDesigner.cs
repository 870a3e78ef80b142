using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace DravoTec.Designer {
	/// <summary>
	/// The designer-side helper a component designer hands its verbs and smart-tag lists to.
	/// </summary>
	public interface IExternalDesigner {
		DesignerVerbCollection Verbs { get; }
		IComponent Component { get; set; }
		ComponentDesigner Designer { get; set; }
		DesignerActionListCollection GetActionLists(IList baseList);
		void RefreshActionList();
	}
}
