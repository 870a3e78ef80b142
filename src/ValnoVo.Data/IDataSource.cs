/*
 * Declares the contract between a data source and its host, with the host supplying the fields and
 * receiving warnings. The source produces data, can drill down into an item, and exposes an editor
 * that adds and removes its controls on a parent. Close ends its use.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace ValnoVo.Data
{
    [Flags]
    public enum DrillDownFlags
    {
        /// <summary>
        /// Bit flags that may be combined, for example Supported | InSite.
        /// </summary>
        Supported=1, InSite=2, RefreshOnLoad=4,
        None = 0,
        Enabled = Supported,
        InPlace = InSite,
        UpOnError = InSite,
        Grouped = 8,
        NoTooltips = 0x10,
        ConfigureMode = 0x20
    }

    public delegate void ExceptionHandler(object sender, Exception exception);

    public interface IDataSourceHost
    {
        string[] UsedFields
        {
            get;
        }

        string[] ValueFields
        {
            get;
            set;
        }

        void WriteWarning(string message);
    }

    public interface IDataSourceWithReader : IDataSource
    {
        object CreateReader();
    };


    public interface IDataSource
    {
        IDataSourceHost Host
        {
            get;
            set;
        }

        bool HasData
        {
            get;
        }

        object GetData(object initialData);
        /// <summary>
        /// The ref parameters let a source change the field choices passed in, in place.
        /// </summary>
        void ApplyKnowledge(ref string[] valueFields, 
            ref string labelField, ref string[] tipFields, ref string keyLabelField);

        DrillDownFlags DrillDownFlags
        {
            get;
        }

        /// <summary>
        /// Receives a control on the UI thread and a handler for reporting exceptions.
        /// </summary>
        Object DrillDown(int item, Control uiThread, ExceptionHandler exceptionHandler);

        object DataBlob
        {
            get;
            set;
        }

        IDataSourceEditor Editor
        {
            get;
        }

        void Close();
    }


    public interface IDataSourceEditor
    {
        string Title
        {
            get;
        }

        void AddControls(Control parent, Rectangle r);
        void RemoveControls(Control parent);
        void UpdateControls();
    }


}
