/*
 * Extends the data-source contract with a binding that reads values from a source, optionally by
 * name, applies a source to a BaseInfo, browses through a path resolver and can be turned on or
 * off; also declares a label contract.
 */
namespace ValnoVo.Data
{
    using System.Windows.Forms;


    using ValnoVo;

    using DravoTec.WinForms.Adornments;

    internal interface IDataSourceBinding : IDataSource
    {
        object GetValue(object source);
        void Apply(BaseInfo info, object source);
        object GetValue(object source, string name);
        void SetEnabled(bool enabled);
        void Browse(IPathResolver resolver, object source);
        bool IsEnabled { get; }
    }

    internal interface IDataLabel
    {
        string Label { get; }
        void SetLabel(bool visible, string text);
    }
}
