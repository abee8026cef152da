/*
 * Shows test results in a modal window: the results are copied into a list, wrapped in a view
 * model set as the window's DataContext, and ShowDialog blocks until the window closes.
 */
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Tests.Common;
using UltimateTopographyEditTool.Tests.ResultsViewNS.MVVM.View;
using UltimateTopographyEditTool.Tests.ResultsViewNS.MVVM.ViewModel;

namespace UltimateTopographyEditTool.Tests.ResultsViewNS
{
    internal class ResultsView : IResultsView
    {
        public void Show(IEnumerable<TestResult> results)
        {
            var window = new ResultsWindow()
            {
                DataContext = new ResultsViewModel(results.ToList()),
                
            };

            window.ShowDialog();
        }
    }
}
