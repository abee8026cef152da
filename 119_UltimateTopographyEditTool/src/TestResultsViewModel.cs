/*
 * Exposes a list of test results for binding. The constructor assigns the list through the Items
 * setter, and replacing Items raises PropertyChanged so bindings pick up the new list. Adding to
 * or removing from the list itself raises no notification here.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using UltimateTopographyEditTool.Tests.Common;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TestResultsViewModel : INotifyPropertyChanged
{
    private IList<TestResult> _items;

    public IList<TestResult> Items
    {
        get => _items;
        set
        {
            _items = value;
            OnPropertyChanged();
        }
    }

    public TestResultsViewModel(IList<TestResult> items)
    {
        Items = items;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
