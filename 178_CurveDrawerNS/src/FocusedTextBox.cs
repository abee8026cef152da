/*
 * Manages the value-entry text box shown over the Revit window. It shows and focuses the box,
 * raises the focus-gained and focus-lost handlers when the box's visibility flips, and decides
 * what to do when the box loses keyboard focus. On focus loss, the box hides if it is inactive or
 * if a scale value is available. Otherwise it shows a dialog asking for the scale, at most once
 * per 200 ms, and takes focus back. Win32 calls identify the foreground window and its process.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

sealed partial class FocusedTextBox
{
    private readonly TextBox textBox;
    private Action ActionOff;
    private Action ActionOn;
    /// <summary>
    /// Handle compared with the foreground window when focus is lost.
    /// </summary>
    private long revitHWND;
    /// <summary>
    /// Set when the box becomes visible or through SetActive. When it is false, losing focus simply
    /// hides the box.
    /// </summary>
    private bool showActice;
    /// <summary>
    /// Text at the last scale prompt; together with lastInputTime it lets IsAllowVisible suppress a
    /// repeat dialog.
    /// </summary>
    private string lastInput;
    private DateTime? lastInputTime;
    private readonly IConnectorHost connectorHost;
    private bool showKeyboardFocusWithin;
    /// <summary>
    /// Divisor applied to every side in SetScaledMargin.
    /// </summary>
    private double wpfProjectDistanceUnitToRevitInternalUnit;
    /// <summary>
    /// Process id that also counts as still being inside Revit, alongside revitHWND.
    /// </summary>
    private uint processID;
    private readonly InternalUnitType wflength;

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    static extern IntPtr GetForegroundWindow();
    [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
    static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder text, int count);
    [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    static extern int GetWindowTextLength(IntPtr hWnd);
    [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
    static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

    /// <summary>
    /// Lock-free compare-and-swap loop: it retries until the combined delegate replaces the exact
    /// chain it was built from.
    /// </summary>
    public void AddFocusGainedHandler(Action value)
    {
        Action action = ActionOn;
        Action action2;
        do
        {
            action2 = action;
            Action value2 = (Action)Delegate.Combine(action2, value);
            action = System.Threading.Interlocked.CompareExchange(ref ActionOn, value2, action2);
        }
        while (action != action2);
    }

    public void RemoveFocusGainedHandler(Action value)
    {
        Action action = ActionOn;
        Action action2;
        do
        {
            action2 = action;
            Action value2 = (Action)Delegate.Remove(action2, value);
            action = System.Threading.Interlocked.CompareExchange(ref ActionOn, value2, action2);
        }
        while (action != action2);
    }

    /// <summary>
    /// Same retry loop, applied to the focus-lost chain.
    /// </summary>
    public void AddFocusLostHandler(Action value)
    {
        Action action = ActionOff;
        Action action2;
        do
        {
            action2 = action;
            Action value2 = (Action)Delegate.Combine(action2, value);
            action = System.Threading.Interlocked.CompareExchange(ref ActionOff, value2, action2);
        }
        while (action != action2);
    }

    public void RemoveFocusLostHandler(Action value)
    {
        Action action = ActionOff;
        Action action2;
        do
        {
            action2 = action;
            Action value2 = (Action)Delegate.Remove(action2, value);
            action = System.Threading.Interlocked.CompareExchange(ref ActionOff, value2, action2);
        }
        while (action != action2);
    }

    /// <summary>
    /// A true value marks the box active, forgets the last prompt text and raises the focus-gained
    /// handlers. A false value raises the focus-lost handlers. A null value raises neither.
    /// </summary>
    private void VisibilityDependencyPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        bool? flag = (bool?)e.NewValue;
        bool flag2 = flag.HasValue && flag.Value;
        if (flag2)
        {
            this.showActice = true;
            this.lastInput = null;
            this.ActionOn?.Invoke();
        }
        bool flag3 = flag.HasValue && !flag.Value;
        if (flag3)
        {
            this.ActionOff?.Invoke();
        }
    }
    /// <summary>
    /// The caret goes to the end so that typing appends to the current text.
    /// </summary>
    public void ShowAndFocus()
    {
        this.textBox.Visibility = Visibility.Visible;
        this.textBox.Focus();
        this.textBox.CaretIndex = this.textBox.Text.Length;
    }
    /// <summary>
    /// Climbs the visual tree from the box to its hosting Window and returns that window's native
    /// handle.
    /// </summary>
    private long HWNDWPF()
    {
        var parent = System.Windows.Media.VisualTreeHelper.GetParent(this.textBox);
        while (!(parent is Window))
        {
            parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
        }
        IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(parent as Window).Handle;
        return (long)hwnd;

    }


    public static string GetWindowTitle(IntPtr intPtr)
    {
        int length = GetWindowTextLength(intPtr);
        // The buffer is one longer than the reported length to leave room for the terminating null
        // character.
        System.Text.StringBuilder value = new System.Text.StringBuilder(length + 1);
        GetWindowText(intPtr, value, length + 1);
        var title = value.ToString();

        return title;
    }


    /// <summary>
    /// Acts only on a real change from focused to unfocused; gaining focus just records the new
    /// state.
    /// </summary>
    private void KeyboardListener_KeyboardInputChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        bool? newValue = e.NewValue as bool?;
        if (newValue == null)
        {
            return;
        }
        if (this.showKeyboardFocusWithin == newValue.Value)
        {
            return;
        }
        this.showKeyboardFocusWithin = newValue.Value;
        if (newValue.Value)
        {
            return;
        }
        bool? flag = e.OldValue as bool?;
        if (flag == null)
        {
            return;
        }
        if (!flag.Value)
        {
            return;
        }
        // Continues only if the foreground window is Revit's or belongs to the tracked process.
        // Focus moving anywhere else leaves the box as it is.
        if (GetForegroundWindow().ToInt64() != this.revitHWND && GetProcessId() != processID)
        {
            return;
        }
        if (this.showActice == false)
        {
            this.HideTextBox();
            return;
        }

        double? scaleValue = GetScaleValue();

        if (scaleValue == null)
        {
            // Unsubscribed while the dialog shows and focus is returned, so the focus changes
            // caused here do not re-enter this handler.
            this.textBox.IsKeyboardFocusWithinChanged -= this.KeyboardListener_KeyboardInputChanged;


            // A second focus loss within 200 ms of the last prompt skips the dialog.
            if (IsAllowVisible())
            {
                Autodesk.Revit.UI.TaskDialog.Show("CurveDrawer", "please require the scale first");
            }
            this.lastInput = this.textBox.Text;
            this.lastInputTime = DateTime.Now;
            this.textBox.IsKeyboardFocusWithinChanged += this.KeyboardListener_KeyboardInputChanged;
            // Focus returns to the box so the value can be entered once the scale is set.
            this.textBox.Focus();
            return;
        }
        else
        {
            this.HideTextBox();
        }
    }

    /// <summary>
    /// Returns true when there was no prior prompt or more than 200 ms have passed. Example: a
    /// prompt at t and a loss at t+150 ms gives false; exactly 200 ms also gives false.
    /// </summary>
    private bool IsAllowVisible()
    {
        bool flag = this.lastInput == null;
        bool result;
        if (flag)
        {
            result = true;
        }
        else
        {
            bool flag2 = this.lastInputTime == null;
            if (flag2)
            {
                result = true;
            }
            else
            {
                bool flag3 = (DateTime.Now - this.lastInputTime.Value).TotalMilliseconds > 200;
                if (flag3)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
        }
        return result;

    }

    private void HideTextBox()
    {
        this.textBox.Visibility = Visibility.Hidden;
    }

    public void SetText(string num)
    {
        this.textBox.Text = num;
        this.textBox.CaretIndex = this.textBox.Text.Length;
    }

    public long GetWindowHandle()
    {
        return revitHWND;
    }

    /// <summary>
    /// Each side is divided by the conversion factor; for example, a factor of 2 turns a left
    /// margin of 10 into 5.
    /// </summary>
    public void SetScaledMargin(Thickness margin)
    {
        Thickness thickness = new Thickness(margin.Left / wpfProjectDistanceUnitToRevitInternalUnit, margin.Top / wpfProjectDistanceUnitToRevitInternalUnit, margin.Right / wpfProjectDistanceUnitToRevitInternalUnit, margin.Bottom / wpfProjectDistanceUnitToRevitInternalUnit);
        this.textBox.Margin = thickness;
    }

    public void RegisterWithFocusManager()
    {
        this.connectorHost.Attach(this.textBox);
    }

    public void SelectAllText()
    {
        textBox.Select(0, textBox.Text.Length);
    }

    public void SetActive(bool showActice)
    {
        this.showActice = showActice;
    }

    public bool IsActive()
    {
        return this.showActice;
    }

    /// <summary>
    /// Returns 0 when there is no foreground window, otherwise the id of the process that owns it.
    /// </summary>
    uint GetProcessId()
    {
        IntPtr intPtr = GetForegroundWindow();
        bool flag = intPtr.Equals(IntPtr.Zero);
        uint result;
        if (flag)
        {
            result = 0U;
        }
        else
        {
            uint num;
            GetWindowThreadProcessId(intPtr, out num);
            result = num;
        }
        return result;
    }
}
