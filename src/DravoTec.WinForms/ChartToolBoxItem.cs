using System;
using System.Drawing.Design;
using System.Runtime.Serialization;

namespace DravoTec.WinForms
{
	/// <summary>
	/// The toolbox entry of the Chart control.
	/// </summary>
	[Serializable]
	internal partial class ChartToolBoxItem : ToolboxItem
	{
		public ChartToolBoxItem()
		{
		}

		public ChartToolBoxItem(Type toolType) : base(toolType)
		{
		}

		protected ChartToolBoxItem(SerializationInfo info, StreamingContext context)
		{
			Deserialize(info, context);
		}
	}
}
