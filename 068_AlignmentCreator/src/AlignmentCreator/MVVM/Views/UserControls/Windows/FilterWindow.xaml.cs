/*
 * Lets the user choose which kind of selected alignment element to keep: vertices, control points
 * or segments. The caller passes the count of each kind to SetData, which hides the rows with a
 * zero count and preselects a radio button. OK maps the checked button to SelectedType and sets
 * IsOk; Cancel and Escape close the window with IsOk false. The static LastSelectedType carries
 * the confirmed choice over to later instances.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using AlignmentCreator.Common.Data;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Others;
using Key = System.Windows.Input.Key;
using System.Reflection;

namespace AlignmentCreator.MVVM.Views.UserControls.Windows
{
    public partial class FilterWindow : Window
    {
        /// <summary>
        /// Gets or sets a value indicating whether process is Ok.
        /// </summary>
        public bool IsOk = false;

        /// <summary>
        /// Gets or sets selected alignment element type.
        /// </summary>
        public AlignmentElementType SelectedType = AlignmentElementType.ControlPoint;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterWindow"/> class.
        /// </summary>
        public FilterWindow(UIApplication uiapp)
        {
            this.InitializeComponent();

            this.Title = LocalizationHelper.Translate("Filter");
            SetWindowIcon();

            try
            {
                NordeZa.InterfaceTools.WindowTools.WindowProvider?.SetRevitAsFather(this, uiapp);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Static, so one value is shared by every instance; it is written only on OK and read by
        /// SetData to restore the previous choice.
        /// </summary>
        public static AlignmentElementType LastSelectedType = AlignmentElementType.Vertex;

        /// <summary>
        /// Sets window icon.
        /// </summary>
        private void SetWindowIcon()
        {
            this.Icon = MultiLan.ResourceConfigurator.Icon;
            if (Icon == null)
                try
                {
                    string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    Icon = new BitmapImage(new Uri("pack://application:,,,/" + assemblyName + ";component/Resources/Icon2026.ico"));
                }
                catch
                {
                }
        }

        /// <summary>
        /// Sets data of window.
        /// </summary>
        public void SetData(int countVertices, int countControlPoints ,
            int countSegments)
        {
            // A count of zero or less collapses that row instead of showing the number.
            if (countVertices > 0)
                VertexCountText.Text = countVertices.ToString();
            else VertexGrid.Visibility = Visibility.Collapsed;

            if (countControlPoints > 0)
                ControlPointCountText.Text = countControlPoints.ToString();
            else ControlPointGrid.Visibility = Visibility.Collapsed;

            if (countSegments > 0)
                SegmentCountText.Text = countSegments.ToString();
            else SegmentGrid.Visibility = Visibility.Collapsed;

            // The last confirmed kind is preselected if it still has elements; otherwise the first
            // non-zero kind in the order vertex, control point, segment is chosen. Example: if
            // LastSelectedType is Segment and the counts are (3, 5, 0), the vertex button is
            // checked. If all three counts are zero, no button is checked.
            if (LastSelectedType.Equals(AlignmentElementType.Vertex) &&
                countVertices > 0)
                VertexRadioButton.IsChecked = true;
            else if (LastSelectedType.Equals(AlignmentElementType.ControlPoint) &&
                countControlPoints > 0)
                ControlPointRadioButton.IsChecked = true;
            else if (LastSelectedType.Equals(AlignmentElementType.Segment) &&
                     countSegments > 0)
                SegmentRadioButton.IsChecked = true;
            else if (countVertices > 0)
                VertexRadioButton.IsChecked = true;
            else if (countControlPoints > 0)
                ControlPointRadioButton.IsChecked = true;
            else if (countSegments > 0)
                SegmentRadioButton.IsChecked = true;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // With no button checked, SelectedType keeps its default and IsOk is still set to
            // true.
            if (VertexRadioButton.IsChecked.Value)
                SelectedType = AlignmentElementType.Vertex;
            else if (ControlPointRadioButton.IsChecked.Value)
                SelectedType = AlignmentElementType.ControlPoint;
            else if (SegmentRadioButton.IsChecked.Value)
                SelectedType = AlignmentElementType.Segment;

            IsOk = true;
            // Remembered only on confirmation, so cancelling leaves the previous choice intact.
            LastSelectedType = SelectedType;
            this.Close();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            IsOk = false;
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e) => WindowTools.SetFocusToRevit();

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (!e.Key.Equals(Key.Escape))
                return;

            IsOk = false;
            this.Close();
        }

        private void Window_ContentRendered(object sender, EventArgs e) => WindowTools.SetAsForeground(this);
    }
}
