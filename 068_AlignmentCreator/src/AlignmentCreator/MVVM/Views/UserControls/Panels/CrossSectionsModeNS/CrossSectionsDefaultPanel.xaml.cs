/*
 * Shows the default cross-section panel's instruction text and, on its button, switches the mode
 * object passed in at construction to adding a new cross section.
 */
using AlignmentCreator.Others;
using System.Windows;
using System.Windows.Controls;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Management;
using AlignmentCreator.Common.Data.Enums;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels.CrossSectionsModeNS
{
    /// <summary>
    /// 단면 디폴트 모드 사용할 정보 화면
    /// </summary>
    public partial class CrossSectionsDefaultPanel : UserControl
    {
        private readonly CrossSectionsMode crossSectionsModeManager;

        public CrossSectionsDefaultPanel(CrossSectionsMode crossSectionsMode)
        {
            crossSectionsModeManager = crossSectionsMode;

            // InitializeComponent must run before SetMainText, because it is what assigns
            // mainTextBlock from the XAML.
            InitializeComponent();

            SetMainText(true);
        }

        private void Click_AddNewCrossSection(object sender, RoutedEventArgs e)
        {
            // The operation is set on the shared mode object before the current selection is
            // cancelled.
            crossSectionsModeManager.Operation = CrossSectionModeOperation.AddNewCrossSection;

            WindowTools.CancelSelection(true);
        }

        public void SetMainText(bool isDefaultMainText)
        {
            // true shows the "CDMainText" translation, false the "CDAddMainText" one.
            mainTextBlock.Text = isDefaultMainText ? LocalizationHelper.TranslateString("CDMainText") : LocalizationHelper.TranslateString("CDAddMainText");
        }
    }
}
