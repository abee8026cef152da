using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.ResultsViewNS.MVVM.View;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class ResultsPresenter : IItemSubmitter
{
    /// <summary>
    /// Copies the messages into a list and blocks until the dialog closes.
    /// </summary>
    public void Submit(IEnumerable<StatusMessage> x) =>
        new ResultsWindow{
            DataContext = new ObservableList(x.ToList())
        }.ShowDialog();
}
