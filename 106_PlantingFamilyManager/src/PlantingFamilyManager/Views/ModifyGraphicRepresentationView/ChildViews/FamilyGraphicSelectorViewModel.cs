/*
 * Drives the picker that lets the user choose a family type and a detail level of a planting
 * family and shows a matching preview. The constructor opens the family file named by the planting
 * geometry's Path through the active document's application. It then fills the three detail levels
 * and the family's type names, selects the first of each and builds a preview once. After that,
 * each change of the selected type or detail level builds the preview again. Each build looks up a
 * cached preview keyed by family name, view type, type name and detail level. It then either hands
 * this view model to ModifyGraphicBL or copies the cached image into the planting geometry.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Entities.EnvFamilyElements;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Properties;
using PlantingFamilyManager.StringLibrary;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews.ViewEntities;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.Images.IconTemplates;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using ViewType = Autodesk.Revit.DB.ViewType;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews
{
    public class FamilyGraphicSelectorViewModel : INotifyPropertyChanged
    {
        #region Properties and Indexers
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Holds the result of the last SetPlantingGeometry call, which is false whenever the
        /// cached image is used instead of ModifyGraphicBL.
        /// </summary>
        private bool _setting2d = false;
        private bool _issucceed = false;
        /// <summary>
        /// Stays false until the constructor has set both the detail level and the family type, so
        /// their setters don't call SetPlantingGeometry while either selection is still null. Only
        /// the end of the constructor sets it to true.
        /// </summary>
        private bool _isviewselectcombocomboboxenabled = false;
        private Document _activedoc;
        private EnvPlantingGeometry _envplantinggeometry;
        private Document _familydoc;
        /// <summary>
        /// Set only in the constructor; SelectedViewType exposes it without a setter, so the view
        /// type is fixed for the lifetime of the view model.
        /// </summary>
        private ViewType _selectedviewtype;
        private List<EnvFamilyType> _familytypes;
        private EnvFamilyType _selectedfamilytype;
        private List<EnvViewDetailLevel> _detaillevels;
        private EnvViewDetailLevel _selectedviewdetaillevel;
        private EnvCachedPreviewItem _selectedcachedpreviewitem;
        private PlantingFamilyViewModel _ownerPlantingFamilyViewModel;
        private string _familyname;
        private string _selectedDebugComboValue;
        private bool _debugComboIsEnabled = false;

        public string SelectedDebugComboValue
        {
            get { return _selectedDebugComboValue; }
            set { _selectedDebugComboValue = value; OnPropertyChanged(nameof(SelectedDebugComboValue)); }
        }

        public bool DebugComboIsEnabled
        {
            get => _debugComboIsEnabled;
            set { _debugComboIsEnabled = value; OnPropertyChanged(nameof(DebugComboIsEnabled)); }
        }

        public bool IsSucceed
        {
            get => _issucceed;
            set { _issucceed = value; OnPropertyChanged(nameof(IsSucceed)); }
        }

        public Document Doc
        {
            get => _activedoc;
            set { _activedoc = value; OnPropertyChanged(nameof(Doc)); }
        }

        /// <summary>
        /// A valid document of a Planting family file.
        /// </summary>
        public Document FamilyDocument
        {
            get { return _familydoc; }
            set { _familydoc = value; OnPropertyChanged(nameof(FamilyDocument)); }
        }

        /// <summary>
        /// Currently active ViewType, needs to be this for selecting the correct graphic representation to be shown as referece.
        /// </summary>
        public ViewType SelectedViewType
        {
            get { return _selectedviewtype; }
        }

        /// <summary>
        /// The currently selected FamilyType.
        /// </summary>
        public EnvFamilyType SelectedFamilyType
        {
            get { return _selectedfamilytype; }
            set
            {
                _selectedfamilytype = value;
                OnPropertyChanged(nameof(SelectedFamilyType));
                // Builds the preview again for the new type, but only after construction has
                // finished; the result replaces Setting2d.
                if (_isviewselectcombocomboboxenabled == true)
                {
                    _setting2d = SetPlantingGeometry();
                }
            }
        }

        /// <summary>
        /// A list of all FamilyType's of the FamilyDoc.
        /// </summary>
        public List<EnvFamilyType> FamilyTypes
        {
            get { return _familytypes; }
            set { _familytypes = value; OnPropertyChanged(nameof(FamilyTypes)); }
        }

        /// <summary>
        /// The currently selected ViewDetailLevel.
        /// </summary>
        public EnvViewDetailLevel SelectedDetailLevel
        {
            get { return _selectedviewdetaillevel; }
            set
            {
                _selectedviewdetaillevel = value;
                OnPropertyChanged(nameof(SelectedDetailLevel));
                // Same guard as in SelectedFamilyType: a change of detail level builds the preview
                // again, combined with the current family type.
                if (_isviewselectcombocomboboxenabled == true)
                {
                    _setting2d = SetPlantingGeometry();
                }
            }
        }

        /// <summary>
        /// A list with all ViewDetailLevel's.
        /// </summary>
        public List<EnvViewDetailLevel> DetailLevels
        {
            get { return _detaillevels; }
            set { _detaillevels = value; OnPropertyChanged(nameof(DetailLevels)); }
        }

        /// <summary>
        /// The currently selected ViewImage from the preview control.
        /// </summary>
        public EnvCachedPreviewItem SelectedCachedPreviewItem
        {
            get { return _selectedcachedpreviewitem; }
            set { _selectedcachedpreviewitem = value; OnPropertyChanged(nameof(SelectedCachedPreviewItem)); }
        }

        /// <summary>
        /// The planting geometry to be configured wich belongs to the planting type in the PlantingFamilyManager.
        /// </summary>
        public EnvPlantingGeometry EnvPlantingGeometry
        {
            get { return _envplantinggeometry; }
            // Unlike most properties here, this setter and those of Setting2d and FamilyName raise
            // no PropertyChanged, so bound controls won't see the change.
            set { _envplantinggeometry = value; }
        }

        public bool Setting2d
        {
            get { return _setting2d; }
            set { _setting2d = value; }
        }

        public string FamilyName
        {
            get { return _familyname; }
            set { _familyname = value; }
        }

        #endregion Properties and Indexers

        #region Constructer
        public FamilyGraphicSelectorViewModel(Document activeDoc, ViewType selectedViewType, EnvPlantingGeometry envPlantingGeometry, PlantingFamilyViewModel ownerPlantingFamilyViewModel)
        {
            _setting2d = false;
            _activedoc = activeDoc;
            _envplantinggeometry = envPlantingGeometry;
            _selectedviewtype = selectedViewType;
            _ownerPlantingFamilyViewModel = ownerPlantingFamilyViewModel;

            var revitApp = _activedoc.Application;
            // Opens the planting family named by the geometry's Path in the same Revit application
            // as the active document.
            var doc = revitApp.OpenDocumentFile(envPlantingGeometry.Path);
            bool isfamilydoc = doc.IsFamilyDocument;
            // A file that isn't a family is closed and construction stops here. FamilyDocument,
            // DetailLevels, FamilyTypes and both selections then stay null, and the setter guard
            // stays false.
            if (isfamilydoc != true) { doc.Close(); return; }
            FamilyDocument = doc;

            FamilyName = FamilyDocument.Title;

            // Three fixed entries in the order Coarse, Medium, Fine, each with a localized label
            // and an icon template; First() below therefore selects Coarse.
            DetailLevels = new List<EnvViewDetailLevel>()
            {
                new EnvViewDetailLevel(){SystemName = ViewDetailLevel.Coarse, UIName = LocalizationHelper.Localize(StringLib.StringNameList.General["ViewDetailLevel_Coarse"]), StyleImage = IconProvider.GetTemplate("CoarseViewDetailLevelTemplate")},
                new EnvViewDetailLevel(){SystemName = ViewDetailLevel.Medium, UIName = LocalizationHelper.Localize(StringLib.StringNameList.General["ViewDetailLevel_Medium"]), StyleImage = IconProvider.GetTemplate("MediumViewDetailLevelTemplate")},
                new EnvViewDetailLevel(){SystemName = ViewDetailLevel.Fine, UIName = LocalizationHelper.Localize(StringLib.StringNameList.General["ViewDetailLevel_Fine"]), StyleImage = IconProvider.GetTemplate("FineViewDetailLevelTemplate")},
            };
            SelectedDetailLevel = DetailLevels.First();

            FamilyTypes = GetTypes(FamilyDocument);
            // First() throws InvalidOperationException if the family reports no types.
            SelectedFamilyType = FamilyTypes.First();

            // The only explicit preview build during construction. The guard is raised just after
            // it, so the two selection assignments above trigger nothing.
            _setting2d = SetPlantingGeometry();
            _isviewselectcombocomboboxenabled = true;

            return;
        }

        #region Methods
        private List<EnvFamilyType> GetTypes(Document doc)
        {
            var envfamilytypes = new List<EnvFamilyType>();
            // Only Name is copied from each FamilyType, in the order the FamilyManager yields
            // them.
            envfamilytypes = doc.FamilyManager.Types.Cast<FamilyType>().Select(x => new EnvFamilyType() { Name = x.Name }).ToList();
            return envfamilytypes;
        }

        private List<EnvView> GetGraphicRepresentations(Document doc, ViewType viewType)
        {
            var envviewtypes = new List<EnvView>();
            var viewcol = new FilteredElementCollector(doc);
            // Collects every view in the document whose ViewType equals the given one and wraps
            // its Id and Name.
            envviewtypes = viewcol.OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>().Where(x => x.ViewType == viewType).Select(x => new EnvView() { Id = x.Id, Name = x.Name }).ToList();

            return envviewtypes;
        }

        /// <summary>
        /// A method to enable the dynamic preview of the planting element in the UserControl "GeometrySelector".
        /// </summary>
        private bool SetPlantingGeometry()
        {
            bool isvaliddoc = false;
            // Geometries is replaced by a new empty list on every call, before the lookup, so
            // geometries from an earlier selection don't carry over.
            EnvPlantingGeometry.Geometries = new List<EnvGeometryObject>();

            bool haspreviewitem = false;
            // The cache key is family name, view type, type name and detail level. For example,
            // Coarse on the first type is one entry, and switching to Fine looks up a separate
            // one. SelectedFamilyType and SelectedDetailLevel must both be non-null here.
            SelectedCachedPreviewItem = EnvPlantingGeometry.CachedPreviewCollection.GetOrCreatePreviewItem(FamilyName, SelectedViewType, SelectedFamilyType.Name, SelectedDetailLevel.SystemName, out haspreviewitem);

            // When the out flag is true, ModifyGraphicBL configures the family using this view
            // model, and its result becomes the return value. When the flag is false, the stored
            // preview image is copied to the geometry and the method returns false.
            if (haspreviewitem)
            {
                isvaliddoc = ModifyGraphicBL.ConfigureCurrentSelectedFamily(Doc, this, EnvPlantingGeometry, _ownerPlantingFamilyViewModel);
            }
            else
            {
                EnvPlantingGeometry.GeometryImage = SelectedCachedPreviewItem.PreviewImage;
            }

            return isvaliddoc;
        }
        #endregion Methods

        #region Event handler
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Event handler

        #endregion constructer
    }
}
