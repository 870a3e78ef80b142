/*
 * The members of ChartInfo that Out-Chart and Out-Map use: the data provider the command builds
 * from the piped objects, the point attributes that mark points meeting -Condition, the switch
 * that marks a chart made by a command (smart defaults on), and the chart's own settings dialog
 * shown in configure mode.
 */
using DravoTec.WinForms;

namespace ValnoVo {
  internal partial class ChartInfo {
    /// <summary>
    /// Set by Out-Chart when it makes the chart from piped objects (its smart settings are in
    /// m_supportedOptions, which -DisableAuto clears bit by bit).
    /// </summary>
    internal bool m_smartDefaults;

    /// <summary>
    /// The provider the chart reads its data from; the command sets it before ReadData.
    /// </summary>
    internal DravoTec.WinForms.Internal.IDataProvider DataProvider {
      get { return m_dataProvider; }
      set { m_dataProvider = value; }
    }

    /// <summary>
    /// The attributes given to the points that meet the command's condition; the provider
    /// applies them when it formats the points (GetAttrSpecs).
    /// </summary>
    internal PointAttributes ConditionAttributes {
      get { return m_pointAttributes; }
      set { m_pointAttributes = value; }
    }

    /// <summary>
    /// Configure mode (-Configure): opens the chart's settings dialog on its first page so the
    /// chart can be set up before it is shown or saved as a template.
    /// </summary>
    internal void ShowConfigureDialog() {
      m_chart.ShowPropertiesDialog(null, 0);
    }
  }
}
