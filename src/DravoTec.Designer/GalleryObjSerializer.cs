using System;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace DravoTec.Designer {
	/// <summary>
	/// Writes a gallery's attributes object (Chart.GalleryAttributes, a property of type object)
	/// to code: its properties are set through a cast of the owner's property to the gallery
	/// class, e.g. ((DravoTec.WinForms.Galleries.Bar)(this.chart1.GalleryAttributes)).Overlap = true;
	/// Reading back runs those statements on the chart's own gallery object.
	/// </summary>
	public class GalleryObjSerializer : CodeDomSerializer {

		public override object Serialize(IDesignerSerializationManager manager, object value) {
			if (manager == null)
				throw new ArgumentNullException("manager");
			if (value == null)
				return null;
			CodeStatementCollection statements = new CodeStatementCollection();
			CodeExpression target = null;
			ExpressionContext context = manager.Context[typeof(ExpressionContext)] as ExpressionContext;
			if (context != null && context.PresetValue == value)
				target = context.Expression;
			if (target == null)
				target = GetExpression(manager, value);
			if (target == null)
				return statements;
			CodeExpression typed = new CodeCastExpression(new CodeTypeReference(value.GetType()), target);
			SetExpression(manager, value, typed);
			// the typed expression also stands in the context, for serializers that take the
			// owner's expression from there
			manager.Context.Push(new ExpressionContext(typed, value.GetType(), context != null ? context.Owner : null, value));
			try {
				SerializeProperties(manager, statements, value, new Attribute[] { DesignOnlyAttribute.No });
			}
			finally {
				manager.Context.Pop();
			}
			return statements;
		}

		public override object Deserialize(IDesignerSerializationManager manager, object codeObject) {
			if (manager == null)
				throw new ArgumentNullException("manager");
			CodeStatementCollection statements = codeObject as CodeStatementCollection;
			if (statements != null) {
				foreach (CodeStatement statement in statements)
					DeserializeStatement(manager, statement);
				return null;
			}
			CodeStatement single = codeObject as CodeStatement;
			if (single != null)
				DeserializeStatement(manager, single);
			return null;
		}
	}
}
