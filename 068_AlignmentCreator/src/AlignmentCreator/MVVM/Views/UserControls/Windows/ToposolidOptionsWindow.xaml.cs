/*
 * Dialog for picking a level and a toposolid type from the Revit document. The constructor fills
 * both combo boxes with TextBlock items sorted by name, each holding the element's name as text
 * and its ElementId in Tag. It preselects the first entry, makes Revit the window's parent and
 * places the window at a point taken from Revit. OK sets IsOk before closing; Cancel or any other
 * close leaves it false. Once the dialog has closed, the caller checks IsOk and calls the two
 * getters, which turn the selected Tag back into an element of the same document.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using AlignmentCreator.MVVM.Views.UserControls.Windows;
namespace AlignmentCreator.MVVM.Views.UserControls.Windows
{
    public partial class ToposolidOptionsWindow : Window
    {
        private Document _doc;
        /// <summary>
        /// Stays false unless the OK button closed the window, so closing from the title bar counts
        /// as cancelling.
        /// </summary>
        public bool IsOk;
        public ToposolidOptionsWindow(Document doc)
        {
            IsOk = false;
            _doc = doc;
            InitializeComponent();
            // The null-coalescing fallback supplies a literal title when no localized text is
            // found for the key.
            Title = LocalizationHelper.GetText("link|95")??"Alignment Parameters";
            SetIcon();
            // Fill levels
            var levels = new FilteredElementCollector(doc).OfClass(typeof(Level))
                .Cast<Level>().OrderBy(l => l.Name).ToList();
            foreach (var level in levels)
            {
                var text = new TextBlock()
                {
                    Text = level.Name,
                    Tag = level.Id
                };
                this.levelComboBox.Items.Add(text);
            }
            this.levelComboBox.SelectedIndex = 0;
            // Fill toposolid types
            var types = new FilteredElementCollector(doc).OfClass(typeof(ToposolidType))
                .Cast<ToposolidType>().OrderBy(t => t.Name).ToList();
            foreach (var type in types)
            {
                var text = new TextBlock()
                {
                    Text = type.Name,
                    Tag = type.Id
                };
                this.typeComboBox.Items.Add(text);
            }
            this.typeComboBox.SelectedIndex = 0;
            NordeZa.InterfaceTools.WindowTools.WindowProvider.SetRevitAsFather(this, new UIDocument(doc).Application);
            var startStartPoint = NordeZa.InterfaceTools.WindowTools.WindowProvider.GetLocationPoint(new UIDocument(doc).Application);
            // Manual is set so the Top and Left assigned below decide the position instead of any
            // centering.
            this.WindowStartupLocation = WindowStartupLocation.Manual;
            //Left, Top coordinates
            this.Top = startStartPoint.Y;
            this.Left = startStartPoint.X;
        }
        private void SetIcon()
        {
            // Prefers the shared configured icon and loads the PNG from this assembly's resources
            // only when that is null; a failure there is swallowed and the window has no icon.
            Icon = MultiLan.ResourceConfigurator.Icon;
            bool iconSetted = Icon != null;
            if (!iconSetted)
            {
                try
                {
                    string assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
                    Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri($"pack://application:,,,/{assemblyName};component/Resources/agicon.png"));
                }
                catch { }
            }
        }        private void B_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void B_OK_Click(object sender, RoutedEventArgs e)
        {
            IsOk = true;
            Close();
        }
        public Level GetSelectedLevel()
        {
            try
            {
                // Returns null when nothing is selected, because the Tag access throws and is
                // caught, or when the stored id no longer resolves to a Level.
                var selectedLevel = this.levelComboBox.SelectedItem as TextBlock;
                ElementId levelId = (ElementId)selectedLevel.Tag;
                Level level = _doc.GetElement(levelId) as Level;
                return level;
            }
            catch
            {
                return null;
            }
        }
        public ElementType GetSelectedToposolidType()
        {
            try
            {
                // Same pattern as GetSelectedLevel, but typed as ElementType, so whatever element
                // type the stored id resolves to is returned.
                var selectedToposolidType = this.typeComboBox.SelectedItem as TextBlock;
                ElementId typeId = (ElementId)selectedToposolidType.Tag;
                ElementType type = _doc.GetElement(typeId) as ElementType;
                return type;
            }
            catch
            {
                return null;
            }
        }
    }
}
