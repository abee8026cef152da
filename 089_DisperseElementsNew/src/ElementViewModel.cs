/*
 * Represents one dispersal entry for display: it builds a localized label from the entry's
 * position, its placement method and its count of selected elements. It keeps the object returned
 * by the settings' Clone, and it raises PropertyChanged whenever the label is assigned.
 */
using System;
using System.ComponentModel;
using DisperseElementsNew.Common;

internal sealed class ElementViewModel : INotifyPropertyChanged
{
    private readonly DisperseSettings invariants;

    private string name = string.Empty;

    /// <summary>
    /// num is zero-based and is shown plus one, so num 0 appears as 1. A placement method other
    /// than the four checked leaves the method part of the label empty.
    /// </summary>
    public ElementViewModel(int num, DisperseSettings invariants)
    {
        string text = string.Empty;
        bool flag = invariants.PlacementMethod == PlacementType.Rectangular;
        if (flag)
        {
            text = LocalizationHelper.Translate(ConstantPool.GetString(469149831));
        }
        else
        {
            bool flag2 = invariants.PlacementMethod == PlacementType.Triangular;
            if (flag2)
            {
                text = LocalizationHelper.Translate(ConstantPool.GetString(469149883));
            }
            else
            {
                bool flag3 = invariants.PlacementMethod == PlacementType.Random;
                if (flag3)
                {
                    text = LocalizationHelper.Translate(ConstantPool.GetString(469149786));
                }
                else
                {
                    bool flag4 = invariants.PlacementMethod == PlacementType.Dense;
                    if (flag4)
                    {
                        text = LocalizationHelper.Translate(ConstantPool.GetString(469149868));
                    }
                }
            }
        }
        this.Name = string.Concat(new string[]
        {
            LocalizationHelper.Translate(ConstantPool.GetString(469149014)),
            ConstantPool.GetString(469148998),
            (num + 1).ToString(),
            ConstantPool.GetString(469151845),
            text,
            ConstantPool.GetString(469149006),
            invariants.GetSelectedElementIds().Count.ToString(),
            ConstantPool.GetString(469148998),
            LocalizationHelper.Translate(ConstantPool.GetString(469149051))
        });
        // Clone is called after the label is built, so the label reflects the settings as passed,
        // while Data later returns the clone, not the caller's instance.
        this.invariants = invariants.Clone();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        // Reading the handler into a local first means a subscriber removed between the check and
        // the call cannot cause a null invocation.
        PropertyChangedEventHandler propertyChangedEventHandler = this.PropertyChanged;
        bool flag = propertyChangedEventHandler != null;
        if (flag)
        {
            propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public DisperseSettings Data
    {
        get
        {
            return this.invariants;
        }
    }

    public string Name
    {
        get
        {
            return this.name;
        }
        set
        {
            // The event fires on every assignment, even when the new value equals the old one.
            this.name = value;
            this.OnPropertyChanged(ConstantPool.GetString(469149033));
        }
    }
}
