/*
 * A WPF window opens at the mouse cursor and collects X, Y and, for point clouds, Z coordinates
 * through a bound view model. OK copies each box's text and internal value into
 * ApplicationSettings, marks the point as picked, cancels selection and closes. Any other close
 * records a red-X press instead.
 */
using System.Drawing;
using System.Windows;
using Autodesk.Revit.UI;
using SetProjectBasePoint.WPF;
using MultiLan;
using System.ComponentModel;
using System.Windows.Forms;
using SetProjectBasePoint.Handlers;
using SetProjectBasePoint.PressKeyNS;

namespace SetProjectBasePoint
{
    /// <summary>
    /// Interaction logic for InputXY.xaml
    /// </summary>
    public partial class InputXY : Window
    {
        /// <summary>
        /// Set only by OK just before Close, so Window_Closing can tell that path apart.
        /// </summary>
        private bool isWindowClosedAuto = false;
        #region Window Events
        public InputXY()
        {
            _uiapp = null;
            InitializeComponent();

            this.Icon = ResourceConfigurator.Icon; 
        }

        private UIApplication _uiapp;
        /// <summary>
        /// Use this overload, not plain Show, so _uiapp is set before Window_Loaded needs it for
        /// scaling.
        /// </summary>
        internal void Show(InputCoordinatesViewModel inputCoordinatesViewModel, UIApplication uiapp, bool isPointCloud)
        {
            _uiapp = uiapp;
            // Z is only hidden here; OK still copies txtZ values.
            if (!isPointCloud)
            {
                lblZ.Visibility = Visibility.Collapsed;
                txtZ.Visibility = Visibility.Collapsed;
            }
            DataContext = inputCoordinatesViewModel;
            Show();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            ApplicationSettings.X = txtX.Text;
            ApplicationSettings.XInternal = txtX.InternalValue;
            ApplicationSettings.Y = txtY.Text;
            ApplicationSettings.YInternal = txtY.InternalValue;
            ApplicationSettings.Z = txtZ.Text;
            ApplicationSettings.ZInternal = txtZ.InternalValue;
            ApplicationSettings.IsPointPicked = IsPointPicked.Yes;
            WindowHandler.CancelSelection();
            // Must come before Close, because Close raises Window_Closing while it runs.
            isWindowClosedAuto = true;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            System.Drawing.Point CursorPosDraw = System.Windows.Forms.Cursor.Position;
            // The cursor position is scaled through WindowHandler before it becomes the window's
            // top-left corner.
            double Scale = WindowHandler.GetScale(CursorPosDraw, _uiapp);
            System.Drawing.Point topLeft = WindowHandler.ScalePoint(CursorPosDraw, Scale);
            this.Left = topLeft.X;
            this.Top = topLeft.Y;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (isWindowClosedAuto == false)
            {
                // Cancel is left unset, so the window still closes.
                ApplicationSettings.IsRedXButtonPressed = IsRedXButtonPressed.Yes;
                WindowHandler.CancelSelection();
                return;
            }
        }
        #endregion
    }
}
