/*
 * View model for the offset dialog: it holds the offset and the selected-element count, mirrors
 * the selection mode into the shared ICurrentState, and recomputes IsOkEnabled whenever an input
 * changes. The Ok and Cancel commands exist only after Reset has run. Those commands just record
 * Ok or Cancel in the shared status and close the window. Callers read the outcome from that state
 * and from GetEffectiveOffset.
 */
using System;
using System.ComponentModel;
using AlignToSurface;
using AlignToSurface.Annotations;
using AlignToSurface.Entities.Common;
using AlignToSurface.Entities.MultilangManagerNS;
using AlignToSurface.Entities.View.MVVM;
using AlignToSurface.IoC;
using AlignToSurface.Tools;
using Autodesk.Revit.DB;

internal sealed class OffsetViewModel : INotifyPropertyChanged
{
    public OffsetViewModel(Document document)
    {
        this.multiLangManager = IoCContainer.MainResolve<IMultiLangManager>();
        this.Document = document;
        this.currentState = IoCContainer.MainResolve<ICurrentState>();
        // Going through the IsFindMyHost setter writes the mode back to shared state and sets
        // Status to ChangeSelectionMode, so construction already changes the shared state.
        this.IsFindMyHost = this.currentState.SelectionMode == SelectionMode.FindMyHost;
        this.UpdateOkEnabled();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
        if (propertyChanged != null)
        {
            propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public void Reset(double offset)
    {
        // Writes the field directly, bypassing the setter; the OffsetFromSurface setter on the
        // next line recomputes IsOkEnabled instead.
        this.elementsCountString = "0";
        this.OffsetFromSurface = offset;
        this.IsOffsetValid = true;
        this.CancelCommand = new RelayCommand<ICloseable>(new Action<ICloseable>(this.Cancel));
        this.OkCommand = new RelayCommand<ICloseable>(new Action<ICloseable>(this.Confirm));
        // Runs the setter again, which sets Status to ChangeSelectionMode and sends Esc if a host
        // selection has already started.
        this.IsFindMyHost = this.currentState.SelectionMode == SelectionMode.FindMyHost;
    }

    public Document Document
    {
        get
        {
            return this.document;
        }
        set
        {
            this.document = value;
            // The change is announced under the name ActiveView.
            this.RaisePropertyChanged("ActiveView");
        }
    }

    public string ElementsCountString
    {
        get
        {
            int num;
            // Non-numeric text shows as "-", zero shows as the translated NoText, and any other
            // number is returned unchanged, for example "5" stays "5".
            if (!int.TryParse(this.elementsCountString, out num))
            {
                return "-";
            }
            if (num == 0)
            {
                return this.multiLangManager.Translate2(MultiLangKey.NoText);
            }
            return this.elementsCountString;
        }
        set
        {
            this.elementsCountString = value;
            this.UpdateOkEnabled();
            this.RaisePropertyChanged("ElementsCountString");
        }
    }

    public bool IsOffsetValid
    {
        get
        {
            return this.isOffsetValid;
        }
        set
        {
            this.isOffsetValid = value;
            this.UpdateOkEnabled();
            // Announced under the name IsOffsetCorrect.
            this.RaisePropertyChanged("IsOffsetCorrect");
        }
    }

    public double OffsetFromSurface
    {
        get
        {
            return this.offsetFromSurface;
        }
        set
        {
            this.offsetFromSurface = value;
            this.UpdateOkEnabled();
            // Announced under the name Offset.
            this.RaisePropertyChanged("Offset");
        }
    }

    public double GetEffectiveOffset()
    {
        // An invalid offset is reported as 0.0 rather than the stored value.
        if (!this.IsOffsetValid)
        {
            return 0.0;
        }
        return this.offsetFromSurface;
    }

    public bool IsOkEnabled
    {
        get
        {
            return this.isOkEnabled;
        }
        set
        {
            this.isOkEnabled = value;
            this.RaisePropertyChanged("IsOkEnabled");
        }
    }

    public bool IsFindMyHost
    {
        get
        {
            return this.isFindMyHost;
        }
        set
        {
            this.isFindMyHost = value;
            // true maps to FindMyHost and false to AlignToSelectedElements.
            this.currentState.SelectionMode = (this.isFindMyHost ? SelectionMode.FindMyHost : SelectionMode.AlignToSelectedElements);
            this.UpdateOkEnabled();
            this.currentState.Status = Status.ChangeSelectionMode;
            if (this.currentState.IsHostSelectionStarted)
            {
                // Sends an Escape key press while a host pick is in progress, ending that pick.
                PressKey.Esc();
            }
            this.RaisePropertyChanged("IsFindMyHost");
        }
    }

    private void UpdateOkEnabled()
    {
        this.IsOkEnabled = this.CanConfirm();
    }

    private bool CanConfirm()
    {
        // AlignToSelectedElements needs at least one selected element and a valid offset,
        // FindMyHost needs only a valid offset, and any other mode disables Ok.
        SelectionMode selectionMode = this.currentState.SelectionMode;
        if (selectionMode == SelectionMode.AlignToSelectedElements)
        {
            return this.HasSelectedElements() && this.IsOffsetValid;
        }
        if (selectionMode != SelectionMode.FindMyHost)
        {
            return false;
        }
        return this.IsOffsetValid;
    }

    private bool HasSelectedElements()
    {
        int num;
        // Parses the displayed text, not the raw field, so zero (shown as NoText) and "-" both
        // fail to parse and count as no selection.
        return int.TryParse(this.ElementsCountString, out num) && num > 0;
    }

    public RelayCommand<ICloseable> CancelCommand
    {
        get
        {
            return this.cancelCommand;
        }
        set
        {
            this.cancelCommand = value;
        }
    }

    public RelayCommand<ICloseable> OkCommand
    {
        get
        {
            return this.okCommand;
        }
        set
        {
            this.okCommand = value;
        }
    }

    private void Cancel(ICloseable window)
    {
        // A null window is accepted; only the status is recorded in that case.
        this.currentState.Status = Status.Cancel;
        if (window != null)
        {
            window.Close();
        }
    }

    private void Confirm(ICloseable window)
    {
        this.currentState.Status = Status.Ok;
        if (window != null)
        {
            window.Close();
        }
    }

    private string elementsCountString;

    private double offsetFromSurface;

    private readonly ICurrentState currentState;

    private bool isFindMyHost;

    private bool isOkEnabled;

    private Document document;

    private readonly IMultiLangManager multiLangManager;

    private bool isOffsetValid;

    private RelayCommand<ICloseable> cancelCommand;

    private RelayCommand<ICloseable> okCommand;
}
