/*
 * Dialog that picks a Revit material and line graphics style for one RhinoObject and writes the
 * choice onto that object. The constructor enables the grids by the object's category. Cell edits
 * check material names through the view model, and OK walks both grids resolving each row's
 * RevitObjectName into a Material or a Lines subcategory's projection style. The replace flags
 * record whether a lookup succeeded.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using S = h.S;
using InsertCivilData.Entities.Views.Misc.Components;
using MultiLan;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using RhinoImport.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.View
{
    /// <summary>
    /// Interaction logic for AddMaterial.xaml
    /// </summary>
    public partial class AddMaterial : Window, ICloseable
    {
        /// <summary>
        /// Edited in place by OK, so changes reach whoever holds the same object.
        /// </summary>
        RhinoObject _rhinoObject;
        public ICloseable _parent { get; private set; }
        /// <summary>
        /// Source of the Lines category used to resolve line style names.
        /// </summary>
        Document _doc;
        
        public AddMaterial(RhinoObject rhinoObject, Document doc, ICloseable parent)
        {
            _rhinoObject = rhinoObject;
            _doc = doc;
            _parent = parent;
            InitializeComponent();
            SetIcon();
            // For the category returned by S.A.fz only line styles can be chosen; every other
            // category enables both grids.
            if (_rhinoObject.Category == S.A.fz( -710565353))
            {
                dgRhinoRevitMaterials.IsEnabled = false;
                dgRhinoRevitLineStyles.IsEnabled = true;
            }
            else
            {
                dgRhinoRevitMaterials.IsEnabled = true;
                dgRhinoRevitLineStyles.IsEnabled = true;
            }
            var isReplaceMaterial = rhinoObject.IsReplaceMaterial;
            var isReplaceGraphicsStyle = rhinoObject.IsReplaceGraphicsStyle;

            try
            {

            }
            catch { }
        }
        /// <summary>
        /// Same icon fallback as the comment dialog, with the pack URI parts taken from S.A.fz.
        /// </summary>
        private void SetIcon()
        {
            this.Icon = ResourceConfigurator.Icon;
            if (this.Icon == null)
            {
                try
                {
                    string resourceFolder = Assembly.GetExecutingAssembly().GetName().Name;
                    this.Icon = new BitmapImage(new Uri(S.A.fz(-710558958) + resourceFolder + S.A.fz(-710558964)));
                }
                catch { }
            }
        }

        /// <summary>
        /// Assumes the editing element is a TextBox. An invalid name shows a task dialog and queues
        /// refocusing on the dispatcher, so it runs after this event finishes; the edit itself is
        /// not cancelled.
        /// </summary>
        private void dgRhinoRevitMaterials_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (sender == null)
                return;
            var newText = ((System.Windows.Controls.TextBox)e.EditingElement).Text;
            if (newText != null && !IsSelectedMaterialIsValid(newText))
            {
               TaskDialog.Show(Dictionary.titleEnvironment, Dictionary.taskDialogMaterialsContent);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    (sender as Control)?.Focus();
                }));
            }
        }

        private bool IsSelectedMaterialIsValid(string currentMaterialName)
        {
            return ((ExternalCivilDataViewModel)DataContext).CheckIfMaterialIsValid(currentMaterialName);
        }



        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // Rows holding the default material name are skipped and leave the flag as it was. A
            // found material sets the flag and Material, while a missing one clears only the flag.
            // With several rows, the last row that is looked up decides.
            if (dgRhinoRevitMaterials.IsEnabled)
            {
                
                foreach (RhinoStyle item in dgRhinoRevitMaterials.Items)
                {
                    if (item.RevitObjectName != ((ExternalCivilDataViewModel)this.DataContext).DefaultMaterial())
                    {
                         var material = ((ExternalCivilDataViewModel)this.DataContext).FindMaterialByName(item.RevitObjectName);
                        if (material != null)
                        {
                            _rhinoObject.IsReplaceMaterial=true;
                            _rhinoObject.Material = material;
                        }
                        else
                        {
                            _rhinoObject.IsReplaceMaterial = false;
                        }
                    }
                }
            }
            if (dgRhinoRevitLineStyles.IsEnabled)
            {

                foreach (RhinoStyle item in dgRhinoRevitLineStyles.Items)
                {
                    GraphicsStyle graphicsStyle = null;
                    // Matches a subcategory of Lines by name, case-insensitively under the
                    // invariant culture.
                    var category = _doc.Settings.Categories
                                                                       .get_Item (
                                                                                  BuiltInCategory.OST_Lines)
                                                                       .SubCategories
                                                                       .Cast<Category>()
                                                                       .FirstOrDefault(x =>
                                                                           x.Name.Equals(
                                                                               item
                                                                                       .RevitObjectName,
                                                                               StringComparison
                                                                                   .InvariantCultureIgnoreCase));
                    // A missing subcategory or projection style clears IsReplaceGraphicsStyle and
                    // leaves GraphicsStyle as it was.
                    if (category != null)
                        graphicsStyle =
                            category.GetGraphicsStyle(GraphicsStyleType.Projection);
                    if (graphicsStyle != null)
                    {
                      
                        _rhinoObject.IsReplaceGraphicsStyle = true;
                        _rhinoObject.GraphicsStyle = graphicsStyle;
                    }
                    else
                    {
                        _rhinoObject.IsReplaceGraphicsStyle = false;
                    }  
                }

            }

            // Closes whether or not any lookup succeeded.
            this.Close();
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {   
        }

        /// <summary>
        /// Lets callers holding only ICloseable close this window through Window.Close.
        /// </summary>
        void ICloseable.Close()
        {
            base.Close();
        }

        /// <summary>
        /// Passes this window, as the ICloseable, to the view model's material selection.
        /// </summary>
        private void SelectMaterialButton_Click(object sender, RoutedEventArgs e)
        {
            ((ExternalCivilDataViewModel)DataContext).SelectMaterial(this);
        }
    }
}
