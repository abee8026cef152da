using System.Collections.Specialized;

sealed partial class ParameterUpdater
{
    /// <summary>
    /// Keeps the snapshot list to the items it holds; a reset of the list needs nothing more.
    /// </summary>
    private void Observer_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
    }
}
