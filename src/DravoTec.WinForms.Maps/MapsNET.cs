using System;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace DravoTec.WinForms.Maps
{
	/// <summary>
	/// Used to notify of changes related to <see cref="Chart.MapDetailLevel" />. Both the handler to the chart and the <see cref="MapDrillDownAccess.DetailLevelChanged" /> event handler support this delegate.
	/// </summary>
	/// <param name="sender">The object that originated the event.</param>
	/// <param name="e">An <see cref="EventArgs" /> that contains information about this event.</param>
	public delegate void MapDetailLevelChangedEventHandler(object sender, EventArgs e);

	/// <summary>
	/// Used to notify of drill down operations. Both the handler to the chart and the <see cref="MapDrillDownAccess.DrilledDown" /> event handler support this delegate.
	/// </summary>
	/// <param name="sender">The object that originated the event.</param>
	/// <param name="e">A <see cref="MapDrillDownEventArgs" /> that contains information about this event.</param>
	/// <seealso cref="MapDrillDownEventArgs" />
	public delegate void MapDrillDownEventHandler(object sender, MapDrillDownEventArgs e);

	/// <summary>
	/// Used to notify of events related to map drilling.
	/// </summary>
	/// <param name="sender"> The object that originated the event. </param>
	/// <param name="e"> A <see cref="EventArgs" /> that contains information about this event. </param>
	/// <seealso cref="MapDrillingDownEventHandler" />
	/// <seealso cref="MapDrillDownEventArgs" />
	/// <seealso cref="MapDrillDownAccess.DrillDown" />
	public delegate void MapDrilledDownEventHandler(object sender, EventArgs e);

	/// <summary>
	/// Used to notify of events related to map drilling.
	/// </summary>
	/// <param name="sender"> The object that originated the event. </param>
	/// <param name="e"> A <see cref="MapDrillEventArgs" /> that contains information about this event. </param>
	/// <seealso cref="MapDrilledDownEventHandler" />
	/// <seealso cref="MapDrillDownEventArgs" />
	/// <seealso cref="MapDrillDownAccess.DrillDown" />
	public delegate void MapDrillingDownEventHandler(object sender, MapDrillEventArgs e);

	/// <summary>
	/// Used to notify of changes related to <see cref="Chart.Winner" />. Both the chart and the <see cref="MapSeriesBehavior.Winner" /> supports this delegate.
	/// </summary>
	/// <param name="sender">The object that originated the event.</param>
	/// <param name="e">A <see cref="WinnerDelegateEventArgs" /> that contains information about this event.</param>
	public delegate void WinnerCallbackEventHandler(object sender, WinnerDelegateEventArgs e);

	/// <summary>
	/// Describes the matching between map data, and series' data. The Max type considers the highest
	/// value, while the Min type, the lowest.
	/// </summary>
	/// <seealso cref="MapSeriesBehavior.Winner" />
	/// <seealso cref="Chart.Winner" />
	/// <seealso cref="WinnerCallbackEventHandler" />
	[Flags]
	public enum WinnerSeriesType
	{
		/// <summary>
		/// The minimum value of a series wins.
		/// </summary>
		Min = 0,
		/// <summary>
		/// The maximum value of a series wins.
		/// </summary>
		Max = 1,
	}

	/// <summary>
	/// Internal selection modes; Unspecified is 0, so a default-initialized field or an unset value
	/// reads as Unspecified rather than Primary.
	/// </summary>
	internal enum MapSelectionMode
	{
		Unspecified = 0,
		Primary = 1,
		Secondary = 2,
	}

	/// <summary>
	/// State a label link reads and changes on the collection that owns it: the sort key of the
	/// links and whether any link has display text.
	/// </summary>
	internal interface IMapState
	{
		/// <summary>
		/// Marks the owner dirty, so the links are applied to the map again.
		/// </summary>
		void Reset();

		/// <summary>
		/// Whether the links sort and compare by SvgText; otherwise by DataText.
		/// </summary>
		bool SortBySvgText { get; set; }

		/// <summary>
		/// Whether any link has display text, which then replaces the labels.
		/// </summary>
		bool HasDisplayText { get; set; }
	}

	/// <summary>
	/// Acts on a map element state; it is passed the state rather than holding one, so one handler
	/// can serve many elements.
	/// </summary>
	internal interface IMapStateHandler
	{
		void Handle(IMapState state);
	}
}
namespace DravoTec.WinForms.Maps.Editors
{
	/// <summary>
	/// Editor contract split into validation and editing, so a value can be checked against the
	/// editor service before EditValue applies it.
	/// </summary>
	internal interface IMapPropertyEditor
	{
		bool ValidateValue(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value);

		/// <summary>
		/// Follows the UITypeEditor.EditValue pattern: it returns the value to store, which may be
		/// the passed value unchanged when editing is cancelled.
		/// </summary>
		object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value);
	}
}
