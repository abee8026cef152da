/*
 * Hosts the curb-ramp dialog window. It binds to a CurbRampViewModel, registers itself and that
 * model in ApplicationSettings once loaded, and signals the host by setting ApplicationSettings
 * flags and then calling WindowHandler.CancelSelection. The window must be opened through
 * Show(CurbRampViewModel), because the Loaded handler reads the model that method stores. When a
 * material text box loses focus, the entry is checked against the view model; unless focus moved
 * to a related button, a message is shown and the box's border flashes. Closing raises
 * ViewClosing, and the Closed handler marks the global state as Exit.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurbRampCreator;
using CurbRampCreator.CurbRampCreatorView;
using CurbRampCreator.CurbRampCreatorView.Controls;
using CurbRampCreator.CurbRampCreatorView.ViewEntities;
using CurbRampCreator.Handlers;
using EnvironmentTextBox;
using static CurbRampCreator.CurbRampCreatorView.CurbRampViewModel;
using static CurbRampCreator.PressKeyNS.WindowHandler;
using Control = System.Windows.Controls.Control;
using TextBox = System.Windows.Controls.TextBox;
using Color = System.Windows.Media.Color;

namespace CurbRampCreator.CurbRampCreatorView
{
    /// <summary>
    /// Логика взаимодействия для CurbRampView.xaml
    /// </summary>
    public partial class CurbRampView : Window
    {
        /// <summary>
        /// Set only by Show(CurbRampViewModel), and null until then.
        /// </summary>
        private CurbRampViewModel curbRampViewModel = null;
        /// <summary>
        /// Native window handle. It stays IntPtr.Zero until SourceInitialized assigns it.
        /// </summary>
        private IntPtr windowHandle;

        /// <summary>
        /// Raised from the Closing handler, before the window has closed.
        /// </summary>
        public event Action ViewClosing;


        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        public CurbRampView(Document doc)
        {
            var activeUnitType = EnvTextBox.UnitTypeProperty;
            this.InitializeComponent();
            string curbRampCreator = Assembly.GetExecutingAssembly().GetName().Name;
            // The window icon comes from the shared resource configurator.
            this.Icon = (ImageSource) MultiLan.ResourceConfigurator.Icon;
        }

        public void Show(CurbRampViewModel curbRampViewModel)
        {

            // Stored before the window is shown, so that CurbRampView_Loaded finds the model.
            this.curbRampViewModel = curbRampViewModel;
            this.DataContext = curbRampViewModel;
            this.Show();
        }

        private void CurbRampView_Closed(object sender, EventArgs e)
        {
            // The guard keeps the exit request from being issued a second time when Exit was
            // already set elsewhere.
            if (ApplicationSettings.GlobalType != GlobalType.Exit)
            {
                ApplicationSettings.GlobalType = GlobalType.Exit;
                CancelSelection();
            }
        }

        private void CurbRampView_SourceInitialized(object sender, EventArgs e)
        {
            // The native handle exists only from SourceInitialized on, so the style change is made
            // here.
            windowHandle = new WindowInteropHelper(this).Handle;
            HideMinimizeAndMaximizeButtons();
        }

        /// <summary>
        /// Hides the minimize and maximize buttons of a WPF window.
        /// </summary>
        protected void HideMinimizeAndMaximizeButtons()
        {
            // Skipped while the handle is still zero. -16 is GWL_STYLE, and the read-modify-write
            // clears only WS_MINIMIZEBOX (0x20000) and WS_MAXIMIZEBOX (0x10000), keeping all other
            // style bits.
            if (windowHandle != IntPtr.Zero)
            {
                // Remove the minimize and maximize boxes from the window style
                SetWindowLong(windowHandle, -16, GetWindowLong(windowHandle, -16) & ~0x00020000 & ~0x00010000);
            }
        }

        private void CurbRampView_Loaded(object sender, RoutedEventArgs e)
        {
            // Hands the undo/redo control to the model and publishes both the model and this
            // window through ApplicationSettings.
            curbRampViewModel.UndoRedoControl = undoRedoView;
            ApplicationSettings.CurbRampViewModel = curbRampViewModel;
            ApplicationSettings.UserView = this;
        }

        private void CurbRampView_Closing(object sender, CancelEventArgs e)
        {
            ViewClosing?.Invoke();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the OK path marks success. Cancel and the window's close button leave IsSucceed
            // as it was.
            curbRampViewModel.IsSucceed = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OpenCatalogButton_Click(object sender, RoutedEventArgs e)
        {
            // As with undo/redo, the request is a flag in ApplicationSettings followed by
            // CancelSelection.
            ApplicationSettings.BrowserStart = MaterialBrowserStart.Start;
            CancelSelection();
        }

        private void MaterialTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender == null)
                return;
            TextBox textBox = sender as TextBox;
            if (textBox == null)
                return;
            EnvFaceMaterial textBoxContext = textBox.DataContext as EnvFaceMaterial;
            if (textBoxContext == null)
                return;

            // An emptied box restores the default material instead of being validated.
            if (textBox.Text == string.Empty)
            {
                curbRampViewModel.DefaultMaterial();
                return;
            }

            // A material taken from elements is not validated here.
            if (textBoxContext.ByElements)
            {
                return;
            }

            // Returns early when CheckIfMaterialIsValid reports true for the typed name. Only the
            // other case goes on toward the message.
            if (CheckMaterialTextBoxFail(textBox))
                return;

            DependencyObject parent = (sender as Control).Parent;
            // No message is shown when nothing has focus, when focus is on the undo/redo button,
            // or when focus went to a button whose parent is the text box's parent.
            if (CheckFocusedWindow(parent)) return;

            TaskDialog.Show(Localizer.Translate(nameof(FunctionEnum.MESSAGE_SolutionNotFound1)), Localizer.Translate(nameof(FunctionEnum.MESSAGE_SolutionNotFound2)));
            // The flash is queued on the dispatcher rather than run inline, so it starts after
            // this focus-change handler has returned.
            this.Dispatcher.BeginInvoke((ThreadStart) delegate { TurnOnRedIllumination(textBox); });
        }




        /// <summary>
        /// Проверка текстбокса материала на корректность
        /// </summary>
        /// <param name="textBox"></param>
        /// <returns></returns>
        private bool CheckMaterialTextBoxFail(TextBox textBox)
        {
            string materialName = textBox.Text;
            bool flag = curbRampViewModel.CheckIfMaterialIsValid(materialName);
            return flag;
        }

        /// <summary>
        /// Проверка на активное кнопки и нужного окна
        /// </summary>
        /// <returns></returns>
        private bool CheckFocusedWindow(DependencyObject parent)
        {
            // Focus is looked up within this window's focus scope.
            IInputElement focusedElement = FocusManager.GetFocusedElement(this);
            
            bool flag = focusedElement == null || FocusedOnCancellationControl(focusedElement) || FocusedOnControl(focusedElement, parent);
            return flag;
        }

        private bool FocusedOnCancellationControl(IInputElement focusedElement)
        {
            // Matches only a Button named "undoRedoControl". Any other element, or a failed cast,
            // gives false.
            bool flag = (focusedElement as Button)?.Name.Equals("undoRedoControl") ?? false;
            return flag;
        }

        /// <summary>
        /// Сфокусирован ли родительский компонент
        /// </summary>
        /// <param name="focusedElement"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private bool FocusedOnControl(IInputElement focusedElement, DependencyObject target)
        {
            Button button = focusedElement as Button;
            // Compares by reference, so only a button whose direct parent is that same object
            // counts.
            bool flag = button != null && ReferenceEquals(button.Parent, target);
            return flag;
        }

        /// <summary>
        /// Подсвечивает элемент красным
        /// </summary>
        /// <param name="target"></param>
        private void TurnOnRedIllumination(DependencyObject target)
        {
            ColorAnimationUsingKeyFrames animation = new ColorAnimationUsingKeyFrames();
            // Discrete frames switch the colour with no blending: the first colour at 0.5 s and
            // the second at 1 s, after which the animation holds the second colour.
            animation.KeyFrames.Add(new DiscreteColorKeyFrame(
                (Color)ColorConverter.ConvertFromString("#FFFA5C5C"),
                KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5))));
            animation.KeyFrames.Add(new DiscreteColorKeyFrame(
                (Color)ColorConverter.ConvertFromString("#FFACADAB"),
                KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1))));
            Storyboard sb = new Storyboard();
            sb.Children.Add(animation);
            Storyboard.SetTarget(sb, target);
            // The path animates the Color of the target's BorderBrush, so that brush must be a
            // SolidColorBrush for the path to resolve.
            Storyboard.SetTargetProperty(sb,
                new PropertyPath("(Border.BorderBrush).(SolidColorBrush.Color)"));
            sb.Begin();
        }
    }
}
