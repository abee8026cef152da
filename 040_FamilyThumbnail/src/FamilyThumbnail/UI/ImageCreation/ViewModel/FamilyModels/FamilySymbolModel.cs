/*
 * Acts as the tree leaf for one family type and produces its thumbnail. GetImage takes a temporary
 * view for the selected projection, applies detail level, display style, crop and halftone
 * settings, creates a temporary element through CreateFamily, and exports the view to PNG in a
 * folder named after the document. The export is then renamed after the family and type names, and
 * the temporary element is deleted. SaveRectangle and SetRectangle carry the preview's camera and
 * zoom between the preview control and the view. The static temporary element list is shared by
 * all instances and is emptied from the document through Dispose.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FamilyThumbnail.UI.ImageCreation.Utils;
using FamilyThumbnail.UI.ImageCreation.ViewModel.Enums;
using PluginLib.Extensions;
using PluginLib.Transact;
using PluginLib.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;


using Category = Autodesk.Revit.DB.Category;
using Document = Autodesk.Revit.DB.Document;
using Ext = PluginLib.Utils.Ext;
using Material = Autodesk.Revit.DB.Material;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels
{
    using View = Autodesk.Revit.DB.View;

    public partial class FamilySymbolModel : AbstractTreeItem, IDisposable
    {
        /// <summary>
        /// The type's own document; every transaction in this class runs against it.
        /// </summary>
        private Document _document;
        /// <summary>
        /// SetDetailLevel reads this control's ViewId without a null check, so that call needs a
        /// live preview.
        /// </summary>
        private PreviewControl _previewControl;
        private string _imagePath;
        private View _view;
        private Action<FamilySymbolModel> _selectionChanged;

        public FamilySymbolModel(ElementType familySymbol, UIApplication uiapp, Action<AbstractTreeItem> settingsChanged, Action<FamilySymbolModel> selectionChanged, FamilyModel familyModel)
        {
            FamilySymbol = familySymbol;
            _document = FamilySymbol.Document;
            _settingsChanged = settingsChanged;
            _selectionChanged = selectionChanged;
            Name = familySymbol.Name;
            Parent = familyModel;
            _isSelected = false;
        }

        public static bool IsSelectedParent = true;
        /// <summary>
        /// Static, so one list serves every FamilySymbolModel; whichever instance is disposed first
        /// deletes the elements for all of them.
        /// </summary>
        private static List<Element> _tempElements = new List<Element>();
        public Action<FamilySymbolModel> SelectViewCallback { get; set; }

        public ElementType FamilySymbol { get; }

        /// <summary>
        /// A leaf: it never reports children to the tree.
        /// </summary>
        public override bool HasChildren(object parent) => false;

        private void SetFamilyParameter(FamilyManager familyManager, FamilyParameter parameter, ElementId value) => familyManager.Set(parameter, value);

        /// <summary>
        /// Replaces the shared list reference rather than adding to it.
        /// </summary>
        public void UpdateTempElements(List<Element> createFamilyInstance) => _tempElements = createFamilyInstance;

        /// <summary>
        /// Changes the detail level of the preview's view, not of _view; any exception is logged
        /// and not rethrown.
        /// </summary>
        public void SetDetailLevel(ViewDetailLevel selectedDetailLevel)
        {
            var level = _previewControl.ViewId.GetElement(_document) as View;
            try
            {
                using (_document.StartTransaction("SetDetailLevel", TrAction.Commit))
                {
                    level.DetailLevel = selectedDetailLevel;
                    _document.Regenerate();
                }
            }
            catch (Exception extMessage)
            {
                Log.LogError(extMessage, string.Empty);
            }
        }

        private static void ApplyViewRange(View view, Element element)
        {
            if (view is ViewPlan level && element != null)
            {
                StabViewCreator.SetViewRange(level);
            }
        }

        /// <summary>
        /// Deletes, in one transaction, every shared temporary element that has a category;
        /// elements with a null Category are skipped.
        /// </summary>
        private void DeleteTempElements()
        {
            using (TransactionResolver transactionResolver = _document.StartTransaction("Delete", TrAction.Commit))
            {
                var ids = _tempElements.Where((e) => e.Category != null).Select((e) => e.Id);
                List<ElementId> delete = ids.ToList();
                if (CollectionHelper.IsNotNullAndIsNotEmpty(delete))
                {
                    try
                    {
                        // The batch delete is tried first; if it throws, each id is deleted on its
                        // own and individual failures are ignored, so one bad id does not stop the
                        // rest.
                        _document.Delete(delete);
                    }
                    catch (Exception)
                    {
                        foreach (ElementId elementId in delete)
                        {
                            try
                            {
                                _document?.Delete(elementId);
                            }
                            catch { }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the temporary view for SelectedViewProjection in _view and applies the view
        /// settings before returning it.
        /// </summary>
        public View GetView()
        {
            _view = StabViewCreator.GetTempViews(SelectedViewProjection, FamilySymbol.Document);
            ApplyViewSettings(_view);
            View itemView = _view;
            return itemView;
        }

        /// <summary>
        /// A null view is left untouched. Detail level and display style are set first; the
        /// template is then cleared so the view's own settings apply, and halftone is turned off
        /// for the type's category so it draws at full strength. Exceptions in that last part are
        /// swallowed, leaving the earlier settings in place.
        /// </summary>
        private void ApplyViewSettings(View view)
        {
            View3D view3D;
            OverrideGraphicSettings overrideGraph;
            if (view != null)
            {
                using TransactionResolver transactionResolver = view.Document.StartTransaction("SetParam", TrAction.Commit);
                view.AreCoordinationModelHandlesHidden = true;
                view.DetailLevel = ViewOptionMapper.ToRevitDetailLevel(SelectedDetailLevel);
                view.DisplayStyle = ViewOptionMapper.ToRevitDisplayStyle(SelectedDisplayStyle);
                if (view != null && view.AreGraphicsOverridesAllowed())
                {
                    view.CropBoxVisible = false;
                    view.CropBoxActive = false;
                    if ((view3D = view as View3D) != null)
                    {
                        view3D.IsSectionBoxActive = false;
                    }
                    try
                    {
                        view.ViewTemplateId = ElementId.InvalidElementId;
                        var category = FamilySymbol.Category;
                        if (category != null && view.IsCategoryOverridable(category.Id))
                        {
                            overrideGraph = view.GetCategoryOverrides(category.Id);
                            overrideGraph.SetHalftone(false);
                            view.SetCategoryOverrides(category.Id, overrideGraph);
                        }
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// When no view is returned, nothing is exported and _imagePath keeps its previous value.
        /// </summary>
        public void GetImage()
        {
            View view = GetView();
            if (view != null)
            {
                CreateImage(view);
            }
        }

        private void CreateImage(View view)
        {
            string path;
            using (_document.StartTransaction("SetScale", TrAction.Commit))
            {
                view.Scale = 100;
            }
            // stabFamily is null when StabFamilyCreator is already initialised, so only a call
            // that created it disposes it at the end.
            IDisposable stabFamily = StabFamilyCreator.Initilized ? null : StabFamilyCreator.Create(_document);
            Element tempFamily = CreateFamily(view);
            // The preview's camera and zoom are saved only when the preview shows the very view
            // being exported.
            if (_previewControl != null && view.Id.Equals(_previewControl.ViewId))
            {
                SaveRectangle(_previewControl);
            }
            try
            {
                using TransactionResolver transactionResolver = _document.StartTransaction("OpenDoc", TrAction.Commit);
                _document.Regenerate();
            }
            catch (Exception extMessage)
            {
                Log.LogError(extMessage, string.Empty);
            }
            // Example: family "Pipe/Fitting" with type "A:1" gives "PipexFitting_A1_temp".
            string tempName = this.GetSafeFileName(FamilySymbol) + "_temp";
            // A fresh Guid keeps each export's file name distinct from earlier runs.
            string uniqueName = string.Format("{0}_temp-{0}.png", Guid.NewGuid());
            path = GetImagesDirectory().Trim();
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string uniquePath = path + "\\" + uniqueName + ".png";
            string tempPath = path + "\\" + tempName + ".png";
            // Leftovers at both paths are removed first; File.Move throws when the target exists,
            // so the later rename depends on tempPath being free.
            if (File.Exists(tempPath))
            {
                File.Delete(tempPath);
            }
            if (File.Exists(uniquePath))
            {
                File.Delete(uniquePath);
            }
            // Exports only the one view as a PNG 1024 pixels wide, fitted horizontally at 600 DPI.
            ImageExportOptions options = new ImageExportOptions
            {
                ViewName = string.Format("{0}_temp", FamilySymbol.Id.IntegerValue),
                PixelSize = 1024,
                ZoomType = ZoomFitType.FitToPage,
                FilePath = uniquePath,
                FitDirection = FitDirectionType.Horizontal,
                HLRandWFViewsFileType = ImageFileType.PNG,
                ImageResolution = ImageResolution.DPI_600,
                ExportRange = ExportRange.SetOfViews
            };
            options.SetViewsAndSheets(new List<ElementId>
        {
            view.Id
        });
        // An export failure is logged with the type id and the method continues.
        try {
            _document.ExportImage(options);
        } catch (Exception extMessage) {
            Log.LogError(extMessage, $"{FamilySymbol.Id}");
        }
        // Each file in the folder is paired with Function.TimeWriteFile's value, and the export is
        // the entry whose TimeWrite equals uniqueName.
        List<(string path, string TimeWrite)> list = Directory.GetFiles(path)
                .Select(new Func<string, (string path, string TimeWrite)>(Function.TimeWriteFile))
                .ToList();
            // With no match FirstOrDefault yields a default tuple whose path is null; RenameFile
            // then returns null, so GetImagePath reports null.
            _imagePath = list.FirstOrDefault(new Func<(string path, string TimeWrite), bool>(delegate ((string path, string TimeWrite) d)
         {
             return d.TimeWrite == uniqueName;
         })).path;
            // The export takes the stable name built from family and type; if the rename fails the
            // unique export path is kept.
            _imagePath = this.RenameFile(_imagePath, tempName);
            using (TransactionResolver transactionResolver2 = _document.StartTransaction("OpenDoc", TrAction.Commit))
            {
                if (stabFamily != null)
                {
                    stabFamily.Dispose();
                }
                bool? isValidObject = tempFamily?.IsValidObject;
                if (isValidObject == true)
                {
                    _document.Delete(tempFamily.Id);
                }
                _document.Regenerate();
            }
        }

        /// <summary>
        /// Keeps the directory and extension, so "dir\x.png" with "Door_A_temp" becomes
        /// "dir\Door_A_temp.png"; a missing source file or any move failure returns the original
        /// path.
        /// </summary>
        private string RenameFile(string filePath, string newName)
        {
            if (!File.Exists(filePath))
            {
                return filePath;
            }
            try
            {
                string directoryName = Path.GetDirectoryName(filePath);
                string extension = Path.GetExtension(filePath);
                string newPath = Path.Combine(directoryName, newName + extension);
                File.Move(filePath, newPath);
                return newPath;
            }
            catch (Exception)
            {
            }
            return filePath;
        }

        /// <summary>
        /// Joins family and type names with "_", turns backslashes, slashes and pipes into 'x',
        /// then strips every remaining invalid file or path character through a regex character
        /// class.
        /// </summary>
        private string GetSafeFileName(ElementType elementType)
        {
            var invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            var regex = new Regex("([" + Regex.Escape(invalidChars) + "])");
            var pi = (elementType.FamilyName + "_" + elementType.Name).Replace('\\', 'x').Replace('/', 'x').Replace('|', 'x').Replace('|', 'x');
            var e = Ext.Pipe(pi, (path) => regex.Replace(path, ""));
            return e;

        }

        /// <summary>
        /// Images are grouped per document: Log.SaveImagesPath combined with the document title.
        /// </summary>
        private string GetImagesDirectory()
        {
            string path = Path.Combine(Log.SaveImagesPath, _document.Title);
            return path;
        }

        public static void SetCamera(View3D v3dd, XYZ min, XYZ max)
        {
        }


        private void ApplyOrientation(View3D view3D)
        {
            if (SettingsView3d.HasValue)
            {
                view3D.SetOrientation(new ViewOrientation3D(SettingsView3d.Value.Item1, SettingsView3d.Value.Item2, SettingsView3d.Value.Item3));
            }
        }

        /// <summary>
        /// Disposes and forgets the preview control; calling it again does nothing further.
        /// </summary>
        public void RemoveControl()
        {
            if (_previewControl != null)
            {
                _previewControl.Dispose();
            }
            _previewControl = null;
        }

        public string GetImagePath() => _imagePath;

        /// <summary>
        /// Hashes by the type's element id integer.
        /// </summary>
        public override int GetHashCode() => FamilySymbol.Id.IntegerValue;

        /// <summary>
        /// Closes the preview first, then deletes the temporary elements; if the preview disposal
        /// throws, the deletion is skipped, and the error is logged, not rethrown.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _previewControl?.Dispose();
                DeleteTempElements();
            }
            catch (Exception extMessage)
            {
                Log.LogError(extMessage, string.Empty);
            }
        }

        /// <summary>
        /// Stores the eye, up and forward vectors when the preview shows a View3D, and the two zoom
        /// corners for any view; exceptions are swallowed, so a missing UIView leaves the earlier
        /// values.
        /// </summary>
        public void SaveRectangle(PreviewControl control)
        {
            try
            {

                View3D v3dd = control?.UIView?.ViewId?.GetElement(_document) as View3D;
                if (v3dd != null)
                {
                    var or = v3dd.GetOrientation();
                    SettingsView3d = (or.EyePosition, or.UpDirection, or.ForwardDirection);
                }
                if (control != null)
                {
                    var corners = control?.UIView?.GetZoomCorners();
                    RectangleView = (corners[0], corners[1]);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Both stay null until SaveRectangle succeeds; ApplyRectangle skips whichever one is null.
        /// </summary>
        public (XYZ, XYZ)? RectangleView { get; set; }
        public (XYZ, XYZ, XYZ)? SettingsView3d { get; set; }

        public void SetRectangle(PreviewControl control)
        {
            ApplyRectangle(control.UIView);
        }

        /// <summary>
        /// The saved 3D orientation is restored before zooming, so the saved corners are applied to
        /// the restored camera; non-3D views only get the zoom.
        /// </summary>
        private void ApplyRectangle(UIView uiView)
        {
            if (uiView.ViewId.GetElement(_document) is View3D view3D)
            {
                if (SettingsView3d.HasValue)
                {
                    view3D.SetOrientation(new ViewOrientation3D(SettingsView3d.Value.Item1, SettingsView3d.Value.Item2, SettingsView3d.Value.Item3));
                }
            }

            if (RectangleView.HasValue)
            {
                (XYZ max, XYZ min) = RectangleView.GetValueOrDefault();
                uiView.ZoomAndCenterRectangle(max, min);
            }
        }

        /// <summary>
        /// A selected item first notifies selection, then the settings and view callbacks, in that
        /// order.
        /// </summary>
        protected override void ChangeSettings()
        {
            if (IsSelected == true)
                _selectionChanged(this);
            _settingsChanged?.Invoke(this);
            SelectViewCallback?.Invoke(this);
        }
    }
}
