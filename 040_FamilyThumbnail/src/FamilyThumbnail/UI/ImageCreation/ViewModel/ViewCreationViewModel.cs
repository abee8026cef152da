using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FamilyThumbnail.Properties.FamilyThumbnail.UI.ImageCreation.ViewModel.Enums;
using FamilyThumbnail.UI.ImageCreation.Utils;
using FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels;
using FamilyThumbnail.UI.ImageCreation.ViewModel.State;
using PluginLib.Utils;
using Family = FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels.Family;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel
{
    /// <summary>
    /// The thumbnail window's model: the project's families by category, each family with its types
    /// (the system families of FamilyTypeCatalog and the loaded families), the type chosen for the
    /// preview, and the rendering of the chosen types' images into the thumbnail parameter.
    /// </summary>
    public class ViewCreationViewModel : AbstractTreeItem, IDisposable
    {
        private readonly Document _document;
        private readonly StabViewCreator _viewCreator;
        private FamilySymbolModel _selectedFamilySymbol;

        private ViewCreationViewModel(UIApplication uiapp)
        {
            _document = uiapp.ActiveUIDocument.Document;
            _viewCreator = StabViewCreator.StartCreation(_document);

            var catalog = new FamilyTypeCatalog(_document);
            var families = catalog.families
                .Select(family => new FamilyModel(family, catalog.typesByFamily[family.Id], SelectionChanged, null, uiapp))
                .ToList();
            foreach (var family in new FilteredElementCollector(_document).OfClass(typeof(Autodesk.Revit.DB.Family)).Cast<Autodesk.Revit.DB.Family>())
            {
                var types = family.GetFamilySymbolIds().Select(id => (ElementType)_document.GetElement(id)).ToList();
                if (types.Count == 0)
                    continue;
                var model = new Family
                {
                    Name = family.Name,
                    FamilyCategory = family.FamilyCategory,
                    FamilyPlacementType = family.FamilyPlacementType,
                    Id = family.Id.ToString(),
                    IsEditable = family.IsEditable,
                    IsSystemFamily = false,
                    FamilyDB = family,
                };
                families.Add(new FamilyModel(model, types, SelectionChanged, null, uiapp));
            }

            FamiliesByCategories = families
                .GroupBy(f => f.Family.FamilyCategory?.Name ?? string.Empty)
                .OrderBy(g => g.Key)
                .Select(g => new FamiliesByCategory(g.OrderBy(f => f.Name).ToList(), g.Key, null))
                .ToObservCollection();
            FamilyTree = new FamilyByCategoriesModel(FamiliesByCategories.ToObservCollection<AbstractTreeItem>(), this);
            Name = _document.Title;
        }

        /// <summary>
        /// The model of the active document, with the choices saved in it the last time.
        /// </summary>
        public static ViewCreationViewModel Create(UIApplication uiapp)
        {
            var viewModel = new ViewCreationViewModel(uiapp);
            new StateLoader().LoadState(viewModel._document)?.WriteState(viewModel);
            return viewModel;
        }

        public ObservableCollection<FamiliesByCategory> FamiliesByCategories { get; }

        /// <summary>
        /// The root that the window's tree list shows.
        /// </summary>
        public FamilyByCategoriesModel FamilyTree { get; }

        /// <summary>
        /// The type last checked in the tree, which the preview shows.
        /// </summary>
        public FamilySymbolModel SelectedFamilySymbol
        {
            get => _selectedFamilySymbol;
            set
            {
                _selectedFamilySymbol = value;
                OnPropertyChanged(nameof(SelectedFamilySymbol));
            }
        }

        private void SelectionChanged(FamilySymbolModel familySymbol) => SelectedFamilySymbol = familySymbol;

        /// <summary>
        /// The types checked in the tree.
        /// </summary>
        public List<(Status status, FamilySymbolModel familySymbol, string msg)> GetImages()
        {
            var symbols = FamiliesByCategories
                .SelectMany(c => c.Children.OfType<FamilyModel>())
                .SelectMany(f => f.Children.OfType<FamilySymbolModel>())
                .Where(s => s.IsSelected == true)
                .ToList();
            return GetImages(symbols);
        }

        /// <summary>
        /// Renders each type's image; a type that fails is reported with its error and the others go
        /// on. The rendered images are set on the thumbnail parameter, and the choices are saved in
        /// the document.
        /// </summary>
        public List<(Status status, FamilySymbolModel familySymbol, string msg)> GetImages(List<FamilySymbolModel> symbols)
        {
            var results = new List<(Status status, FamilySymbolModel familySymbol, string msg)>();
            if (symbols.Count == 0)
                return results;

            ParameterControl.CreateParameters(_document);
            foreach (var symbol in symbols)
            {
                try
                {
                    symbol.GetImage();
                    results.Add((Status.Success, symbol, string.Empty));
                }
                catch (Exception e)
                {
                    Log.LogError(e, $"{symbol.FamilySymbol.Id}");
                    results.Add((Status.Failed, symbol, GenerateExceptionLogs(e)));
                }
            }

            var rendered = results.Where(r => r.status == Status.Success).Select(r => r.familySymbol).ToList();
            if (rendered.Count > 0)
                ParameterControl.UpdateParameters(rendered);
            new StateSaver(new ImageCreatorState(this)).SaveState(_document);
            return results;
        }

        /// <summary>
        /// The exception's message and stack, then each inner exception's.
        /// </summary>
        public static string GenerateExceptionLogs(Exception e)
        {
            var lines = new List<string>();
            for (var current = e; current != null; current = current.InnerException)
            {
                lines.Add(current.GetType().FullName + ": " + current.Message);
                lines.Add(current.StackTrace ?? string.Empty);
            }
            return string.Join(Symbols.LineBreak, lines);
        }

        /// <summary>
        /// Removes what the previews placed and the temporary views.
        /// </summary>
        public void Dispose()
        {
            FamiliesByCategories.SelectMany(c => c.Children.OfType<FamilyModel>()).ForEach(f => f.Dispose());
            _viewCreator.Dispose();
            StabFamilyCreator.ClearCreator();
        }

        protected override void ChangeSettings()
        {
        }
    }
}
