/*
 * Toolbox entry that, when dropped onto a designer host, builds its components through
 * LinkedExtensionDesigner for the Statistics type.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.Serialization;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Statistical
{
	[Serializable]
	public class StatisticalToolBoxItem : ToolboxItem
	{
		public StatisticalToolBoxItem()
		{
		}

		/// <summary>
		/// Serialization constructor that restores the toolbox item's stored state.
		/// </summary>
		private StatisticalToolBoxItem(SerializationInfo info, StreamingContext context)
		{
			Deserialize(info, context);
		}

		protected override IComponent[] CreateComponentsCore(IDesignerHost host)
		{
			// Without a host, falls back to the base creation.
			if (host == null)
				return base.CreateComponentsCore(host);

			return LinkedExtensionDesigner.CreateComponentsCore(host, typeof(Statistics));
		}
	}
}
