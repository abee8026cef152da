/*
 * Holds the text and numeric value of two progress steps, plus a log, for a bound progress view.
 * It raises PropertyChanged with the property name when they change.
 */
using System.ComponentModel;
using System.Threading;
using ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.ViewModel;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class ProgressViewModel : INotifyPropertyChanged
{
    PropertyChangedEventHandler _propertyChanged;
    #region INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged {
        add {
            // Subscribing retries until the swap succeeds. CompareExchange stores the combined
            // delegate only if the field still holds the snapshot it was built from. Otherwise the
            // newer value it returns becomes the next snapshot, so concurrent subscribers are not
            // lost.
            PropertyChangedEventHandler handlerCopy = _propertyChanged;
            PropertyChangedEventHandler handlerBefore;
            PropertyChangedEventHandler handlerMerge;
            do {
                handlerBefore = handlerCopy;
                handlerMerge = (PropertyChangedEventHandler)System.Delegate.Combine(handlerBefore, value);
                handlerCopy = Interlocked.CompareExchange(ref _propertyChanged, handlerMerge, handlerBefore);
            } while (handlerCopy != handlerBefore);
        }
        remove {
            PropertyChangedEventHandler handlerCopy = _propertyChanged;
            PropertyChangedEventHandler handlerBefore;
            PropertyChangedEventHandler handlerMerge;
            do {
                handlerBefore = handlerCopy;
                // Uses the same retry loop as add, removing value instead of combining it.
                handlerMerge = (PropertyChangedEventHandler)System.Delegate.Remove(handlerBefore, value);
                handlerCopy = Interlocked.CompareExchange(ref _propertyChanged, handlerMerge, handlerBefore);
            } while (handlerCopy != handlerBefore);
        }
    }

    protected void OnPropertyChanged(string prop) {
        // The null-conditional call reads the field once, so a concurrent removal cannot cause a
        // null invocation.
        _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
    }
    #endregion

    public RelayCommand CancelCommand {
        get {
            // Every read builds a new RelayCommand around Cancel.
            return new RelayCommand(Cancel, null);
        }
    }

    string label1_val;
    public string MainStepText {
        get {
            return label1_val;
        }
        set {
            // While the current text is null the check is skipped, so assigning null over null
            // still raises the event.
            if (MainStepText != null && this.MainStepText.Equals(value))
                return;

            label1_val = value;
            OnPropertyChanged("MainStepText");
        }
    }

    int progBar1_val = 0;
    public int MainValue {
        get {
            return progBar1_val;
        }
        set {
            if (this.MainValue == value)
                return;

            progBar1_val = value;
            OnPropertyChanged("MainValue");
        }
    }

    string label2_val;
    public string SecondaryStepText {
        get {
            return label2_val;
        }
        set {
            // String == compares by value and handles null on either side.
            if (this.SecondaryStepText == value)
                return;

            label2_val = value;
            OnPropertyChanged("SecondaryStepText");
        }
    }

    int progBar2_val = 0;
    public int SecondaryValue {
        get {
            return progBar2_val;
        }
        set {
            if (this.SecondaryValue == value)
                return;

            progBar2_val = value;
            OnPropertyChanged("SecondaryValue");
        }
    }

    string logText_val;
    public string LogText {
        get {
            return logText_val;
        }
        set {
            // There is no equality check here: every assignment raises LogText, even with
            // identical text.
            logText_val = value;
            OnPropertyChanged("LogText");
        }
    }
}
