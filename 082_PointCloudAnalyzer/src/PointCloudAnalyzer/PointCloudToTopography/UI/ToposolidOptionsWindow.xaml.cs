/*
 * Modal picker that lists the document's levels and toposolid types, each sorted by name, in two
 * combo boxes. Each item is a TextBlock whose Tag holds the element's ElementId, and the getters
 * read that Tag back and look the element up in the stored document. The caller runs ShowDialog,
 * checks IsOk, and only then calls the getters.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MultiLan;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace PointCloudAnalyzer.PointCloudToTopography.UI
{
    /// <summary>
    /// Interaction logic for ToposolidOptionsWindow.xaml
    /// </summary>
    public partial class ToposolidOptionsWindow : Window
    {
        /// <summary>
        /// Kept so the getters can turn the stored Ids back into elements after the window has
        /// closed.
        /// </summary>
        Document _doc;
        public System.Collections.Generic.List<Autodesk.Revit.DB.Level> Levels = new System.Collections.Generic.List<Autodesk.Revit.DB.Level>();
        public System.Collections.Generic.List<Autodesk.Revit.DB.ElementType> ToposolidTypes = new System.Collections.Generic.List<Autodesk.Revit.DB.ElementType>();


        /// <summary>
        /// Only the OK handler sets this true. Closing through Cancel or the window frame leaves it
        /// false, which the caller treats as cancelled.
        /// </summary>
        public bool IsOk = false;

        public ToposolidOptionsWindow(Autodesk.Revit.DB.Document doc)
        {
            _doc = doc;
            InitializeComponent();
            Title = Localizer.Translate("windowTitleToposolidTypeSelection");
            setIcon();
            WindowHelper.PositionWindowOverRevit(new UIDocument(doc).Application, this);

            // Because the list is sorted by name, SelectedIndex 0 preselects the alphabetically
            // first level. The same applies to the types below.
            Levels = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Level)).Cast<Autodesk.Revit.DB.Level>().OrderBy(x => x.Name).ToList();
            foreach (var el in Levels)
            {
                var textBlock = new TextBlock() { Text = el.Name, Tag = el.Id };
                levelComboBox.Items.Add(textBlock);
            }

            levelComboBox.SelectedIndex = 0;

            ToposolidTypes = new FilteredElementCollector(doc).OfClass(typeof(ToposolidType)).Cast<Autodesk.Revit.DB.ElementType>().OrderBy(x => x.Name).ToList();
            foreach (var el in ToposolidTypes)
            {
                var textBlock = new TextBlock() { Text = el.Name, Tag = el.Id };
                toposolidTypeComboBox.Items.Add(textBlock);
            }
            toposolidTypeComboBox.SelectedIndex = 0;
        }
        void setIcon()
        {
            // ResourceConfigurator.Icon is preferred. If it is null, the logo is loaded from the
            // executing assembly's resources through a pack URI, and if that fails the window
            // simply has no icon.
            Icon = ResourceConfigurator.Icon;

            if (Icon == null)
            {
                try
                {
                    string name = Assembly.GetExecutingAssembly().GetName().Name;
                    Icon = new BitmapImage(new Uri("pack://application:,,,/" + name + ";component/thumbnails/logo32.png"));
                }
                catch
                {
                }
            }
        }
        private void cancel(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void ok(object sender, RoutedEventArgs e)
        {
            IsOk = true;
            Close();
        }
        public Autodesk.Revit.DB.Level GetSelectedLevel()
        {
            try
            {
                // With nothing selected, txt is null and reading Tag throws, so the catch returns
                // null. A null result also comes back when the Id no longer resolves to a Level.
                var txt = levelComboBox.SelectedItem as System.Windows.Controls.TextBlock;
                var el = _doc.GetElement((ElementId)txt.Tag) as Autodesk.Revit.DB.Level;
                return el;
            }
            catch
            {

            }
            return null;
        }
        public ElementType GetSelectedToposolidType()
        {
            try
            {
                // Works like GetSelectedLevel, returning null when nothing is selected or the
                // element is not an ElementType.
                var txt = toposolidTypeComboBox.SelectedItem as System.Windows.Controls.TextBlock;
                var el = _doc.GetElement((ElementId)txt.Tag) as Autodesk.Revit.DB.ElementType;
                return el;
            }
            catch
            {

            }
            return null;
        }
    }
}
