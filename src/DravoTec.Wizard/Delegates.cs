/*
 * Declares event signatures for the wizard: a public one for data grid value changes and two
 * internal ones.
 */
namespace DravoTec.Wizard
{
    /// <summary>
    /// Handles a value change in a data grid.
    /// </summary>
    public delegate void DataGridValueChangedEventHandler(object sender, DataGridValueChangedEventArgs e);

    internal delegate void IndexedCallback(int index, object state);

    internal delegate void NodeChangedHandler(object sender, IndexEventArgs e);
}
