/*
 * A choice window whose Apply and Cancel buttons each record an AnalysisSelection and then close
 * it. The caller reads that choice with GetResult once the window has closed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using ColorAnalyseCommonSchemas.IoCContainerNS;

namespace ColorAnalyseCommonSchemas.App.Views
{
    /// <summary>
    /// Логика взаимодействия для PromptDialog.xaml
    /// </summary>
    internal sealed partial class PromptDialog : Window
    {
        private AnalysisSelection dialogBoxResult;

        public PromptDialog()
        {
            Icon = IoCContainer.ResolveMain<IMultilangProvider>().GetIcon();
            InitializeComponent();
            // Starting at None means that closing the window without either button leaves None as
            // the result.
            SetResult(AnalysisSelection.None);
        }

        public AnalysisSelection GetResult()
        {
            return dialogBoxResult;
        }

        private void SetResult(AnalysisSelection result)
        {
            dialogBoxResult = result;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            SetResult(AnalysisSelection.Cancel);
            // The result is stored before Close, so it is already set when the window finishes
            // closing.
            Close();
        }

        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            SetResult(AnalysisSelection.Apply);
            Close();
        }
    }
}
