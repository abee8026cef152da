/*
 * Holds the geometry checks that decide whether a Revit element's geometry suits a family, a
 * graphic style or a material, and the bindable state of the external civil data window. Every
 * property setter stores its value and then calls OnPropertyChanged so the bound view refreshes.
 * Two setters do more: choosing a display style pushes it to the preview creator, and assigning
 * the level list also picks SelectedLevel from the active view. SetRevitParameters copies the
 * parameter values carried by a RhinoObject onto every document element listed in its Shapes. The
 * fields _doc, _uiApp and _previewCreator must be assigned before these members are used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Element = Autodesk.Revit.DB.Element;
using Parameter = Autodesk.Revit.DB.Parameter;
using InsertCivilData.Entities.PreviewCreatorNS;
using InsertCivilData.Entities.Views.Misc.DTO;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    /// <summary>
    /// ExternalCivilData model
    /// </summary>
    internal partial class ExternalCivilDataViewModel : INotifyPropertyChanged
    {
        #region default checkers


        /// <summary>
        /// Reads the element's geometry with default Options and returns true when at least one
        /// top-level object is a Solid, a Mesh or a Curve. GeometryInstance entries are not
        /// expanded, so geometry nested inside an instance does not count.
        /// </summary>
        public bool IsValidGeometryForFamily(Element el)
        {
            GeometryElement geometryElement = el.get_Geometry(new Options());
            return geometryElement.Count(x => x is Solid) > 0
                        ||
                geometryElement.Count(x => x is Mesh) > 0
                        ||
                geometryElement.Count(x => x is Curve) > 0
                        ? true
                        : false;
        }
        /// <summary>
        /// Same test as the family check, but a Solid alone is not enough: only a Mesh or a Curve
        /// makes the element valid here.
        /// </summary>
        public bool IsValidGeometryForGraphicStyle(Element el)
        {
            GeometryElement geometryElement = el.get_Geometry(new Options());
            return geometryElement.Count(x => x is Mesh) > 0
                        ||
                geometryElement.Count(x => x is Curve) > 0
                        ? true
                        : false;
        }

        /// <summary>
        /// Accepts Solid or Mesh only, so an element whose top-level geometry is made only of
        /// curves returns false.
        /// </summary>
        public bool IsValidGeometyForMaterial(Element el)
        {
            GeometryElement geometryElement = el.get_Geometry(new Options());
            return geometryElement.Count(x => x is Solid) > 0
                        ||
                geometryElement.Count(x => x is Mesh) > 0
                        ? true
                        : false;
        }
        #endregion
        /// <summary>
        /// The availability flags below notify on every assignment, even when the new value equals
        /// the old one.
        /// </summary>
        public bool IsRenameAvailable
        {
            get { return _isRenameAvailable; }
            set { _isRenameAvailable = value; OnPropertyChanged(); }
        }
        public bool IsChangeMaterialAvailable
        {
            get { return _isChangeMaterialAvailable; }
            set { _isChangeMaterialAvailable = value; OnPropertyChanged(); }
        }
        public bool IsExplodeAvailable
        {
            get { return _isExplodeAvailable; }
            set { _isExplodeAvailable = value; OnPropertyChanged(); }
        }
        public bool IsDeleteAvailable
        {
            get { return _isDeleteAvailable; }
            set { _isDeleteAvailable = value; OnPropertyChanged(); }
        }

        public bool IsRebuildAvailable
        {
            get { return _isRebuildAvailable; }
            set { _isRebuildAvailable = value; OnPropertyChanged(); }
        }

        public bool IsReassignVisibleEnabled
        {
            get { return _isReassignVisibleEnabled; }
            set { _isReassignVisibleEnabled = value; OnPropertyChanged(); }
        }
        public string VisibleElementsText
        {
            get { return _visibleElementsText; }
            set { _visibleElementsText = value; OnPropertyChanged(); }
        }
        public IList<DisplayStyleItem> DisplayStyleItems
        {
            get { return _displayStyleItems; }
            set { _displayStyleItems = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Assigning null here throws, because the setter reads DisplayStyle from the item it just
        /// stored.
        /// </summary>
        public DisplayStyleItem SelectedDisplayStyleItem
        {
            get { return _selectedDisplayStyleItem; }
            set
            {
                _selectedDisplayStyleItem = value;
                // Reads through the property after the field is written, so the preview switches
                // to the newly chosen style before the view is notified.
                _previewCreator.SetCurrentDisplayStyle(SelectedDisplayStyleItem.DisplayStyle);
                OnPropertyChanged();
            }
        }
        public string RhinoFileName
        {
            get { return _rhinoFileName; }
            set { _rhinoFileName = value; OnPropertyChanged(); }
        }
        public int SelectBlockWidth
        {
            get { return _selectBlockWidth; }
            set { _selectBlockWidth = value; OnPropertyChanged(); }
        }

        public bool IsRemoveAvailable
        {
            get { return _isRemoveAvailable; }
            set { _isRemoveAvailable = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// ImportAsCategory and ImportAsFamily are separate flags, and nothing in this code keeps
        /// them mutually exclusive.
        /// </summary>
        public bool ImportAsCategory
        {
            get { return _importAsCategory; }
            set { _importAsCategory = value; OnPropertyChanged(); }
        }
        public bool ImportAsFamily
        {
            get { return _importAsFamily; }
            set { _importAsFamily = value; OnPropertyChanged(); }
        }
        public bool IsUnloadAvailable
        {
            get { return _isUnloadAvailable; }
            set { _isUnloadAvailable = value; OnPropertyChanged(); }
        }
        public bool IsReloadAvailable
        {
            get { return _isReloadAvailable; }
            set { _isReloadAvailable = value; OnPropertyChanged(); }
        }
        public bool IsReloadFromAvailable
        {
            get { return _isReloadFromAvailable; }
            set { _isReloadFromAvailable = value; OnPropertyChanged(); }
        }
        public bool IsButtonsAvailable
        {
            get { return _isButtonsAvailable; }
            set { _isButtonsAvailable = value; OnPropertyChanged(); }
        }
        public RevitTypeInstance TopoSolidType
        {
            get { return _topoSolidType; }
            set { _topoSolidType = value; OnPropertyChanged(); }
        }
        public CategoryInstance FamilyCategory
        {
            get { return _familyCategory; }
            set { _familyCategory = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Holds a list of categories, not a single one.
        /// </summary>
        public List<CategoryInstance> SelectedCategory
        {
            get { return _selectedCategory; }
            set { _selectedCategory = value; OnPropertyChanged(); }
        }
        public List<CategoryInstance> CategoriesList
        {
            get { return _categoriesList; }
            set { _categoriesList = value; OnPropertyChanged(); }
        }
        public List<CategoryInstance> FamilyCategoriesList
        {
            get { return _familyCategoriesList; }
            set { _familyCategoriesList = value; OnPropertyChanged(); }
        }
        public List<RevitTypeInstance> TopoTypesList
        {
            get { return _topoTypesList; }
            set { _topoTypesList = value; OnPropertyChanged(); }
        }

        public List<RhinoUnitInstance> RhinoUnits
        {
            get { return _rhinoUnits; }
            set { _rhinoUnits = value; OnPropertyChanged(); }
        }

        public List<string> AppliedMaterials
        {
            get { return _appliedMaterials; }
            set { _appliedMaterials = value; OnPropertyChanged(); }
        }
        public List<string> MaterialsComboboxItemSource
        {
            get { return _materialsComboboxItemSource; }
            set { _materialsComboboxItemSource = value; OnPropertyChanged(); }
        }
        public List<string> AppliedMaterialsForRevit
        {
            get { return _appliedMaterialsForRevit; }
            set { _appliedMaterialsForRevit = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Assigning the list also chooses a default level, so the list must not be empty.
        /// </summary>
        public List<LevelElement> LevelElementsList
        {
            get { return _levelElementsList; }
            set
            {
                _levelElementsList = value;
                // The preferred row is the one whose ElementId matches the active view's level.
                // For example, in a plan generated from a level, that level's row is chosen. In a
                // view with no GenLevel, the id is null, the match fails, and the first row that
                // is both enabled and selectable is chosen instead. If no row qualifies, First
                // throws. SelectedLevel therefore raises its notification before the list's own.
                SelectedLevel = _levelElementsList.FirstOrDefault(x => x.ElementId.Equals(_uiApp.ActiveUIDocument.ActiveView.GenLevel?.Id)) ?? _levelElementsList.First(x => x.IsRowEnabled && x.IsSelectable);
                OnPropertyChanged();
            }
        }
        public LevelElement SelectedLevel
        {
            get { return _selectedLevel; }
            set { _selectedLevel = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Bound to the progress bar; each assignment notifies so the view can redraw while work
        /// runs.
        /// </summary>
        public double CurrentProgress
        {
            get { return _currentProgress; }
            set
            {
                _currentProgress = value; OnPropertyChanged();

            }
        }
        public string ProgressBarLabel
        {
            get { return _progressBarLabel; }
            set { _progressBarLabel = value; OnPropertyChanged(); }
        }
        public bool IsWorkSetsEnabled
        {
            get { return _isWorkSetsEnabled; }
            set { _isWorkSetsEnabled = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// A parameterless, void-returning delegate type.
        /// </summary>
        public delegate void VoidDelegate();

        /// <summary>
        /// Set RevitParameters to Elements
        /// </summary>
        public void SetRevitParameters(RhinoObject rhinoObject)
        {
            // A RhinoObject with no parameter list leaves its elements untouched. Any write here
            // needs an open Revit transaction on _doc.
            if (rhinoObject.RevitParameters == null) return;
            foreach (var shapeId in rhinoObject.Shapes)
            {
                // Every shape id is resolved in the current document, and the same parameter list
                // is applied to each resulting element.
                Element el = _doc.GetElement(shapeId);
                foreach (var parameter in rhinoObject.RevitParameters)
                {
                    // Looks up the built-in parameter on this element. Each entry names a
                    // BuiltInParameter, not a parameter name.
                    Parameter par = el.get_Parameter(parameter.Parameter);
                    // An entry with neither a Value nor an ElementId is skipped.
                    if (parameter.Value != null || parameter.ElementId != null)
                    {
                        // Read-only parameters are passed over silently, so some values in the
                        // list may not be applied.
                        if (!par.IsReadOnly)
                        {
                            // Level parameters take the entry's ElementId and ignore its Value.
                            if (parameter.Parameter == BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM ||
                                parameter.Parameter == BuiltInParameter.FAMILY_LEVEL_PARAM)
                            {
                                par.Set(parameter.ElementId);
                            }

                            else if (parameter.Parameter == BuiltInParameter.FAMILY_WORK_PLANE_BASED_PARAM)
                            {
                                // The work-plane-based parameter is stored as an integer, so the
                                // value is converted first. For example, true becomes 1 and "0"
                                // becomes 0.
                                int result = Convert.ToInt32(parameter.Value);
                                par.Set(result);
                            }
                            else
                            {
                                // Every other parameter receives Value directly, and C# picks the
                                // Set overload from Value's declared type at compile time.
                                par.Set(parameter.Value);
                            }
                        }
                    }
                }
            }
        }
    }
}
