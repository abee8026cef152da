/*
 * Show takes any IEnumerable of TestResult, so the input may be a lazily built sequence.
 */
using System.Collections.Generic;
using UltimateTopographyEditTool.Tests.Common;

namespace UltimateTopographyEditTool.Tests.ResultsViewNS
{
    internal interface IResultsView
    {
        void Show(IEnumerable<TestResult> results);
    }
}
