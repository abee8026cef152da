/*
 * Represents one family in the tree: it wraps the Family data and builds one FamilySymbolModel
 * child per element type, each given this node as parent plus the shared settings and selection
 * callbacks. Disposing the node disposes every disposable child, which closes their previews and
 * deletes their temporary elements.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PluginLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels
{
    public class FamilyModel : AbstractTreeItem, IDisposable
    {
        readonly private Family _family;

        public FamilyModel(Family family, List<ElementType> familySymbols, Action<FamilySymbolModel> selectionChanged, Action<AbstractTreeItem> viewSettingsChanged, UIApplication uiApp)
        {
            _family = family;
            _settingsChanged = viewSettingsChanged;
            Children = familySymbols
                .Select((t) => new FamilySymbolModel(t, uiApp, viewSettingsChanged, selectionChanged, this))
                .ToObservCollection<AbstractTreeItem>();
            Name = family.Name;
            _isSelected = false;
        }

        public FamilyModel() { }

        public Family Family => _family;
        /// <summary>
        /// Only children implementing IDisposable are disposed; for a FamilySymbolModel that
        /// disposes its preview control and deletes the temporary elements.
        /// </summary>
        public void Dispose() => Children.OfType<IDisposable>().ForEach(item => item.Dispose());

        protected override void ChangeSettings()
        {
            _settingsChanged?.Invoke(this);
        }
    }
}
