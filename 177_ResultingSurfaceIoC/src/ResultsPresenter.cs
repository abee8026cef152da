using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.ResultsViewNS.MVVM.View;

internal sealed class ResultsPresenter : IItemSubmitter
{
    /// <summary>
    /// Copies the messages into a list and blocks until the dialog closes.
    /// </summary>
    public void Submit(IEnumerable<StatusMessage> x) =>
        new ResultsWindow{
            DataContext = new ObservableItemList(x.ToList())
        }.ShowDialog();
}
