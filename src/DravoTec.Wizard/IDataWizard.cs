#region Usings

using System.ComponentModel;
using System.Data;

#endregion

namespace DravoTec.Wizard
{
    /// <summary>
    /// Data wizard interface.
    /// </summary>
	public interface IDataWizard
	{
        /// <summary>
        /// Gets the design surface site.
        /// </summary>
        /// <value>The design surface site.</value>
        ISite DesignSurfaceSite { get; }

        /// <summary>
        /// Gets the design time data table.
        /// </summary>
        /// <value>The design time data table.</value>
        DataTable DesignTimeDataTable { get; }



        /// <summary>
        /// Gets/sets the data columns.
        /// </summary>
        /// <value>The data columns.</value>
        WizardColumnData.Collection DataColumns { get; set; }

        /// <summary>
        /// Gets/sets a value indicating whether this object is using cross tab.
        /// </summary>
        /// <value><c>true</c> if using cross tab; otherwise, <c>false</c>.</value>
        bool UsingCrossTab { get; set; }

        /// <summary>
        /// Gets/sets a value indicating whether [leave series legend on].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [leave series legend on]; otherwise, <c>false</c>.
        /// </value>
        bool LeaveSeriesLegendOn { get; set; }
	}
}
