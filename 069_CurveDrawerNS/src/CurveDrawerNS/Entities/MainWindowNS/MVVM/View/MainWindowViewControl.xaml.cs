using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View
{
    /// <summary>
    ///     Логика взаимодействия для MainWindowViewControl.xaml
    /// </summary>
    public partial class MainWindowViewControl : UserControl
    {
        /// <summary>
        ///     Конструктор окна
        /// </summary>
        public MainWindowViewControl(Document document)
        {
            // The document argument is not stored; only the layout is loaded.
            InitializeComponent();
        }
    }
}
