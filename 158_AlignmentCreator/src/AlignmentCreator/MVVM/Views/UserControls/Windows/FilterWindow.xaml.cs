using AlignmentCreator.Common.Data.Enums;
using Autodesk.Revit.UI;
using System;
using System.Windows.Input;

namespace AlignmentCreator.MVVM.Views.UserControls.Windows
{
    /// <summary>
    /// Interface for filter visibility by type of element
    /// </summary>
    public partial class FilterWindow
    {
        /// <summary>
        /// Intelligence field for task window OK/Cancel button => IsOk=true/false
        /// </summary>
        public bool IsOk = false;

        /// <summary>
        /// Promety for user filter
        /// </summary>
        public AlignmentElementType SelectedType = AlignmentElementType.ControlPoint;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uiapp"> Instance of Revit application </param>
        public FilterWindow(UIApplication uiapp)
        {
            // SetData must be called before the window is shown, otherwise every row stays visible
            // with an empty count.
            InitializeComponent();

            Title = Localizer.GetLocalizedText("Filter By Element");


            SetIcon();

            try
            {
                // configure window
                NordeZa.InterfaceTools.WindowTools.WindowProvider?.SetRevitAsFather(this, uiapp);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Last chosen element for filter
        /// </summary>
        public static AlignmentElementType LastSelectedType = AlignmentElementType.Vertex;

        /// <summary>
        /// Set the setting of the icon
        /// </summary>
        private void SetIcon()
        {
            this.Icon = MultiLan.ResourceConfigurator.Icon;

            if (this.Icon == null)
            {
                try
                {
                    var assemblyNameString = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
                    this.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri($"pack://application:,,,/{assemblyNameString};component/{AlignmentCreator.Common.Data.Constants.IconName}"));
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Set data of count to each control
        /// </summary>
        /// <param name="countVertices"> Count of vertices </param>
        /// <param name="countControlPoints"> Count of Control points </param>
        /// <param name="countSegments"> Count of Segments </param>
        public void SetData(int countVertices, int countControlPoints, int countSegments)
        {
            // Types with a zero or negative count are hidden, so they cannot be picked.
            if (countVertices > 0)
            {
                vertexCountText.Text = countVertices.ToString();
            }
            else
            {
                verticesGrid.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (countControlPoints > 0)
            {
                controlPointCountText.Text = countControlPoints.ToString();
            }
            else
            {
                controlPointsGrid.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (countSegments > 0)
            {
                segmentCountText.Text = countSegments.ToString();
            }
            else
            {
                segmentsGrid.Visibility = System.Windows.Visibility.Collapsed;
            }

            // The last choice is restored only if that type is still present; otherwise the first
            // present type is chosen, in the order vertex, control point, segment. If all counts
            // are zero, nothing is checked.
            if (LastSelectedType.Equals(AlignmentElementType.Vertex) && countVertices > 0)
            {
                vertexRadioButton.IsChecked = true;
            }
            else if (LastSelectedType.Equals(AlignmentElementType.ControlPoint) && countControlPoints > 0)
            {
                controlPointRadioButton.IsChecked = true;
            }
            else if (LastSelectedType.Equals(AlignmentElementType.Segment) && countSegments > 0)
            {
                segmentRadioButton.IsChecked = true;
            }
            else if (countVertices > 0)
            {
                vertexRadioButton.IsChecked = true;
            }
            else if (countControlPoints > 0)
            {
                controlPointRadioButton.IsChecked = true;
            }
            else if (countSegments > 0)
            {
                segmentRadioButton.IsChecked = true;
            }
        }

        /// <summary>
        /// Handler for OK button clicked
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        /// </summary>
        private void OnOkClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            // If no button is checked, SelectedType keeps its default, ControlPoint, and that
            // value is still stored as the last choice.
            if (vertexRadioButton.IsChecked.Value)
            {
                SelectedType = AlignmentElementType.Vertex;
            }
            else if (controlPointRadioButton.IsChecked.Value)
            {
                SelectedType = AlignmentElementType.ControlPoint;
            }
            else if (segmentRadioButton.IsChecked.Value)
            {
                SelectedType = AlignmentElementType.Segment;
            }
            
            IsOk = true;
            // Saved only on OK; Cancel and Escape leave the last choice as it was.
            LastSelectedType = SelectedType;
            Close();
        }

        /// <summary>
        /// Handler for Cancel button clicked
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        /// </summary>
        private void OnCancelClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            IsOk = false;
            Close();
        }

        /// <summary>
        /// Handler for Window closed
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        /// </summary>
        private void OnLostFocus(object sender, EventArgs e)
        {
            AlignmentCreator.Others.WindowTools.SetFocusToRevit();
        }

        /// <summary>
        /// Handler for keyboard buttons down
        /// </summary>
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Escape))
            {
                IsOk = false;
                Close();
            }
        }

        private void OnActivate(object sender, EventArgs e)
        {
            AlignmentCreator.Others.WindowTools.SetAsForeground(this);
        }
    }
}
