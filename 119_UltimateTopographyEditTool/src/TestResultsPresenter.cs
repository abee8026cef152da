using System.Collections.Generic;
using System.Linq;
using Converters;
using UltimateTopographyEditTool.Tests.Common;

/// <summary>
/// Shows results in a modal window; Report blocks until it is closed.
/// </summary>
internal sealed class TestResultsPresenter : ITestReporter
{
    public TestResultsPresenter()
    {
    }

    public void Report(IEnumerable<TestResult> results)
    {
        // Results are materialised once so the view model does not re-enumerate the source.
        BlankWindow window = new BlankWindow
        {
            DataContext = new TestResultsViewModel(results.ToList())
        };

        window.ShowDialog();
    }
}
