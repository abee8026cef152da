/*
 * View model behind the range legend settings window, holding the legend style, width, height,
 * gap, distance to tag and chosen material tag. Each size, validity and tag setter recomputes
 * IsApplyEnabled and IsOkEnabled through CheckIfApplyIsEnabled. Saving and legend updates follow
 * one of two paths chosen by the isModal flag. In modal use they write settings and call the
 * legend generator directly. Otherwise they raise external events, which must already be
 * initialized, as the update command does before creating this object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.DefaultMaterialManagerNS;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Misc;
using RangeLegend.Common.MultilangManagerNS;
using RangeLegend.EventsItems.Events;
using RevitLegendGenerator.Entities.Options;

namespace RangeLegend.Views.RangeLegendSettings.VM
{
    public class RangeLegendSettingsViewModel : INotifyPropertyChanged
    {
        #region Binding Fieds and properties
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills propertyName when it is omitted, although the setters here pass
        /// nameof explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private Document document;
        public Document Document
        {
            get { return document; }
            set
            {
                document = value; OnPropertyChanged(nameof(Document));
            }
        }

        /// <summary>
        /// Maps a style to the name of its preview image, and VertCenter and any unlisted value use
        /// the vertical-left image. The result is a bare file name, not a full path, and it is
        /// stored in ImagePath.
        /// </summary>
        private string GetImageName(Style style)
        {
            switch (style)
            {
                case Style.VertLeft:
                    return "StyleVerLeft.jpg";
                case Style.VertRight:
                    return "StyleVerRight.jpg";
                case Style.HorTop:
                    return "StyleHorTop.jpg";
                case Style.HorBottom:
                    return "StyleHorBottom.jpg";
                case Style.HorCenter:
                    return "StyleHorCenter.jpg";
                case Style.VertCenter:
                    return "StyleVerLeft.jpg";
                default:
                    return "StyleVerLeft.jpg";
            }
        }

        private string imagePath;
        public string ImagePath
        {
            get { return imagePath; }
            set
            {
                imagePath = value;
                OnPropertyChanged(nameof(ImagePath));
            }
        }

        /// <summary>
        /// Holds one item per Style value and is built in the constructor.
        /// </summary>
        private List<ComboBoxItem> comboBoxItems;
        public List<ComboBoxItem> ComboBoxItems
        {
            get { return comboBoxItems; }
            set
            {
                comboBoxItems = value;
                OnPropertyChanged(nameof(ComboBoxItems));
            }
        }

        /// <summary>
        /// The validity flags are set through their public setters, and CheckIfApplyIsEnabled reads
        /// them together with the numeric values.
        /// </summary>
        private bool isHeightValid;
        public bool IsHeightValid
        {
            get { return isHeightValid; }
            set
            {
                isHeightValid = value;
                // Apply and OK share one rule here, so this setter leaves both with the same
                // value.
                IsApplyEnabled = CheckIfApplyIsEnabled();
                IsOkEnabled = CheckIfApplyIsEnabled();
                OnPropertyChanged(nameof(IsHeightValid));
            }
        }

        private double heightDouble;
        public double HeightDouble
        {
            get { return heightDouble; }
            set
            {
                heightDouble = value;
                IsApplyEnabled = CheckIfApplyIsEnabled();
                IsOkEnabled = CheckIfApplyIsEnabled();
                OnPropertyChanged(nameof(HeightDouble));
            }
        }

        private bool isWidthValid;
        public bool IsWidthValid
        {
            get { return isWidthValid; }
            set
            {
                isWidthValid = value;
                IsApplyEnabled = CheckIfApplyIsEnabled();
                IsOkEnabled = CheckIfApplyIsEnabled();
                OnPropertyChanged(nameof(IsWidthValid));
            }
        }

        private double widthDouble;
        public double WidthDouble
        {
            get { return widthDouble; }
            set
            {
                widthDouble = value;
                IsApplyEnabled = CheckIfApplyIsEnabled();
                IsOkEnabled = CheckIfApplyIsEnabled();
                OnPropertyChanged(nameof(WidthDouble));
            }
        }

        private bool isGapValid;
        public bool IsGapValid
        {
            get { return isGapValid; }
            set
            {
                isGapValid = value;
                IsApplyEnabled = CheckIfApplyIsEnabled();
                IsOkEnabled = CheckIfApplyIsEnabled();
                OnPropertyChanged(nameof(IsGapValid));
            }
        }

        private double gapDouble;
        public double GapDouble
        {
            get { return gapDouble; }
            set
            {
                gapDouble = value;
                IsApplyEnabled = CheckIfApplyIsEnabled();
                IsOkEnabled = CheckIfApplyIsEnabled();
                OnPropertyChanged(nameof(GapDouble));
            }
        }

        private bool isApplyEnabled;
        public bool IsApplyEnabled
        {
            get { return isApplyEnabled; }
            set
            {
                isApplyEnabled = value;
                OnPropertyChanged(nameof(IsApplyEnabled));
            }
        }

        private ComboBoxItem selectedComboBoxItem;
        public ComboBoxItem SelectedComboBoxItem
        {
            get { return selectedComboBoxItem; }
            // The value must not be null, because its Style is read right after the change
            // notification.
            set
            {
                selectedComboBoxItem = value;
                IsApplyEnabled = true;
                OnPropertyChanged(nameof(SelectedComboBoxItem));
                ImagePath = GetImageName(selectedComboBoxItem.Style);
                // Center styles turn off the distance to tag, and CheckIfApplyIsEnabled then
                // ignores that distance and its flag.
                IsDistToThumdEnabled = !SelectedComboBoxItem.Style.Equals(Style.HorCenter) && !SelectedComboBoxItem.Style.Equals(Style.VertCenter);
                IsApplyEnabled = CheckIfApplyIsEnabled();
                IsOkEnabled = CheckIfApplyIsEnabled();
            }
        }

        private bool isOkEnabled;
        public bool IsOkEnabled
        {
            get { return isOkEnabled; }
            set
            {
                isOkEnabled = value;
                OnPropertyChanged(nameof(IsOkEnabled));
            }
        }

        private ObservableCollection<Element> materialTagList;
        public ObservableCollection<Element> MaterialTagList
        {
            get { return materialTagList; }
            set
            {
                materialTagList = value;
                OnPropertyChanged(nameof(MaterialTagList));
            }
        }

        /// <summary>
        /// This can be null when no tag types qualify, and saving then stores an empty tag unique
        /// id.
        /// </summary>
        private Element selectedMaterialTag;
        public Element SelectedMaterialTag
        {
            get { return selectedMaterialTag; }
            set
            {
                selectedMaterialTag = value;
                OnPropertyChanged(nameof(SelectedMaterialTag));
                IsApplyEnabled = CheckIfApplyIsEnabled();
                IsOkEnabled = CheckIfApplyIsEnabled();
            }
        }

        private double distanceToThumbDouble;
        public double DistanceToThumbDouble
        {
            get { return distanceToThumbDouble; }
            set 
            { 
                distanceToThumbDouble = value;
                IsApplyEnabled = CheckIfApplyIsEnabled();
                IsOkEnabled = CheckIfApplyIsEnabled();
                OnPropertyChanged(nameof(DistanceToThumbDouble));
            }
        }

        /// <summary>
        /// Validity flag for DistanceToThumbDouble, which counts only while IsDistToThumdEnabled is
        /// true.
        /// </summary>
        public bool IsDistToThumdValid
        {
            get { return isDistToThumdValid; }
            set 
            { 
                isDistToThumdValid = value;
                IsApplyEnabled = CheckIfApplyIsEnabled();
                IsOkEnabled = CheckIfApplyIsEnabled();
                OnPropertyChanged(nameof(IsDistToThumdValid));
            }
        }

        public bool UseTagLeader
        {
            get { return useTagLeader; }
            set 
            { 
                useTagLeader = value; 
                OnPropertyChanged(nameof(UseTagLeader));
            }
        }

        private bool isDistToThumdEnabled;
        /// <summary>
        /// Only SelectedComboBoxItem sets this, and the setter notifies without recomputing button
        /// state.
        /// </summary>
        public bool IsDistToThumdEnabled
        {
            get { return isDistToThumdEnabled; }
            set { isDistToThumdEnabled = value; OnPropertyChanged(nameof(IsDistToThumdEnabled)); }
        }
        #endregion

        #region IsSucceed
        private bool isSucceed = false;
        /// <summary>
        /// The OK command sets this to true and Cancel sets it to false.
        /// </summary>
        public bool IsSucceed
        {
            get { return isSucceed; }
        }
        #endregion

        #region Commands
        /// <summary>
        /// OK and Cancel receive the window as ICloseable, so the view model can close it without
        /// knowing the window type.
        /// </summary>
        public RelayCommand<ICloseable> OkCommand { get; set; }
        public RelayCommand<ICloseable> CancelCommand { get; set; }
        public RelayCommand ApplyCommand { get; set; }
        public RelayCommand CreateDefaultMaterialTagCommand { get; set; }
        #endregion

        #region Cunstructor
        public RangeLegendSettingsViewModel(UIApplication uiApp, LegendSettings legendSettings, bool isModal)
        {
            isSucceed = false;
            _uiApp = uiApp;
            _uiDoc = uiApp.ActiveUIDocument;
            // Document is set before GetMaterialTagList runs, because the collector reads it.
            Document = uiApp.ActiveUIDocument.Document;
            _isModal = isModal;
            ComboBoxItems = Enum.GetValues(typeof(Style)).Cast<Style>().Select(st => new ComboBoxItem(st)).ToList();
            // First throws if legendSettings.Style has no matching item. The sizes are still zero
            // here, so the button state this setter computes is false until the values below are
            // assigned.
            SelectedComboBoxItem = ComboBoxItems.First(S => S.Style.Equals(legendSettings.Style));

            // Each value is assigned before its validity flag, and every assignment recomputes the
            // button state. That state becomes true only once all required values and flags are in
            // place.
            HeightDouble = legendSettings.Height;
            IsHeightValid = true;
            WidthDouble = legendSettings.Width;
            IsWidthValid = true;
            GapDouble = legendSettings.Gap;
            IsGapValid = true;

            OkCommand = new RelayCommand<ICloseable>(UpdateLegendsEvent);
            CancelCommand = new RelayCommand<ICloseable>(Cancel);
            ApplyCommand = new RelayCommand(UpdateLegendsEvent);
            CreateDefaultMaterialTagCommand = new RelayCommand(CreateDefaultMaterialTag);
            IsApplyEnabled = IsOkEnabled = CheckIfApplyIsEnabled();
            IsOkEnabled = CheckIfApplyIsEnabled();
            // The tag list must exist before GetMatTagFromSettings searches it. Building the list
            // opens each candidate family, so construction time grows with the number of material
            // tag types.
            MaterialTagList = GetMaterialTagList();
            SelectedMaterialTag = GetMatTagFromSettings(legendSettings);
            DistanceToThumbDouble = legendSettings.DistToTag;
            // Setting this flag last triggers the final recompute of IsApplyEnabled and
            // IsOkEnabled with every value present.
            IsDistToThumdValid = true;
        }
        #endregion

        #region Privates Fields
        private readonly UIApplication _uiApp;
        private UIDocument _uiDoc;
        private bool _isModal;
        private bool isDistToThumdValid;
        private bool useTagLeader;
        #endregion

        #region Private methods
        /// <summary>
        /// Matches the stored UniqueId, for example failing for an empty id or a deleted type. With
        /// no match it takes the first listed tag, or null when the list is empty.
        /// </summary>
        private Element GetMatTagFromSettings(LegendSettings legendSettings)
        {
            return MaterialTagList.FirstOrDefault(mt => mt.UniqueId.Equals(legendSettings.MatTagUniqueId)) ?? MaterialTagList.FirstOrDefault();
        }

        private void CreateDefaultMaterialTag(object obj)
        {
            string tagFamilyName = "ESUB_ANALYS_MATERIAL_TAG";
            IList<Element> familyList = new FilteredElementCollector(Document).OfClass(typeof(Family)).ToElements();
            // When the base name is taken, the first free numeric suffix from 0 is appended. With
            // families named base and base0 present, the new name is base1. The range is
            // enumerated lazily, so only as many numbers are tried as needed.
            if (familyList.Any(il => il.Name.Equals(tagFamilyName)))
            {
                tagFamilyName += Enumerable.Range(0, int.MaxValue).FirstOrDefault(i => !familyList.Any(il => il.Name.Equals(tagFamilyName + i))).ToString();
            }
            // The default material manager supplies the family file for the chosen name, and
            // LoadFamily reads that file below.
            string file = IoCContainer.ResolveMain<IDefaultMaterialManager>().GetDefaultTagFamily(tagFamilyName);
            if (_isModal)
            {
                // In modal use the family is loaded in its own transaction and the tag list is
                // rebuilt. A type whose Name equals the new family name is then selected, and
                // otherwise the previous selection stays.
                using (Transaction newTransaction = new Transaction(Document))
                {
                    newTransaction.Start("Создать семейство марки по умолчанию");
                    Document.LoadFamily(file);
                    newTransaction.Commit();
                }
                MaterialTagList = GetMaterialTagList();
                SelectedMaterialTag = MaterialTagList.FirstOrDefault(mt => mt.Name.Equals(tagFamilyName)) ?? SelectedMaterialTag;
            }
            else
            {
                // In the non-modal path the tag loader event does the loading, and nothing in this
                // method refreshes the list.
                TagLoaderEvents.GetTagLoaderEvent().Raise();
            }
        }

        /// <summary>
        /// Apply handler. It disables Apply, saves the settings, then updates legends either
        /// directly or through the legend event.
        /// </summary>
        private void UpdateLegendsEvent(object obj)
        {
            IsApplyEnabled = false;
            // Showing the message does not end the method, so the save and update below still run.
            if (SelectedMaterialTag == null)
            {
                ShowNoSelectedMaterialTagMessage();
            }
            SaveChanges();
            if (_isModal)
            {
                // Settings are read back from storage after SaveChanges. The options combine the
                // active graphical view, thumbnail and tag options from those settings, and an
                // invalid element id.
                LegendSettings settings = RangeLegendSettingsStorage.GetRangeSettings(Document);
                LegendCreationOptions creationOptions = new LegendCreationOptions(_uiDoc.ActiveGraphicalView, settings.GetThumbnailOptions(), settings.GetTagCreationOptions(_uiDoc.Document), ElementId.InvalidElementId);
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Run(_uiApp, Assembly.GetExecutingAssembly().Location);
                RevitLegendGenerator.IoC.IoCContainer.ApplicationFacade.UpdateLegends(_uiDoc, creationOptions);
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Finish(_uiApp, Assembly.GetExecutingAssembly().Location);
            }
            else
            {
                // The handler gets the UI document before Raise, because a raised external event
                // runs later, outside this call.
                LegendEventHolder.GetLegendHandler().SetUiDocument(_uiDoc);
                LegendEventHolder.GetLegendEvent().Raise();
            }
        }

        /// <summary>
        /// Closes the window when one is passed, and nothing is saved.
        /// </summary>
        private void Cancel(ICloseable closeable)
        {
            isSucceed = false;
            if (closeable != null)
            {
                closeable.Close();
            }
        }

        /// <summary>
        /// OK handler. It marks success, saves and closes the window, and unlike Apply it does not
        /// update legends here.
        /// </summary>
        private void UpdateLegendsEvent(ICloseable closeable)
        {
            isSucceed = true;
            if (SelectedMaterialTag == null)
            {
                ShowNoSelectedMaterialTagMessage();
            }
            SaveChanges();
            if (closeable != null)
            {
                closeable.Close();
            }
        }

        private void ShowNoSelectedMaterialTagMessage()
        {
            TaskDialog.Show("Сообщение", LocalizationManager.Translate2(MultiLangKey.TdNoSelectedMaterialTag));
        }

        private void SaveChanges()
        {
            // Without a selected tag the id is InvalidElementId, GetElement returns null for it,
            // and an empty unique id is saved.
            ElementId valId = SelectedMaterialTag?.Id ?? ElementId.InvalidElementId;
            string matTagUid = Document.GetElement(valId)?.UniqueId ?? string.Empty;
            // The modal path saves straight to the document's settings storage between the license
            // Run and Finish calls.
            if (_isModal)
            {
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Run(_uiApp, Assembly.GetExecutingAssembly().Location);
                RangeLegendSettingsStorage.SaveSettings(Document, new LegendSettings(SelectedComboBoxItem.Style, WidthDouble, HeightDouble, GapDouble, matTagUid, DistanceToThumbDouble));
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Finish(_uiApp, Assembly.GetExecutingAssembly().Location);
            }
            else
            {
                // The new settings are placed on the save handler before Raise queues its event.
                EventsItems.Events.SaveSettingsEvent.GetHandler().Settings = new LegendSettings(SelectedComboBoxItem.Style, WidthDouble, HeightDouble, GapDouble, matTagUid, DistanceToThumbDouble);
                EventsItems.Events.SaveSettingsEvent.GetInstance().Raise();
            }
        }

        /// <summary>
        /// Every size must be flagged valid and exceed the fixed threshold 0.0032808398953412072.
        /// The distance to tag is checked only while IsDistToThumdEnabled is true. For example,
        /// width 0.5, height 0.2 and gap 0.001 give false because the gap is under the threshold.
        /// With HorCenter selected, a distance of 0 no longer blocks the buttons.
        /// </summary>
        private bool CheckIfApplyIsEnabled()
        {
            return IsHeightValid && HeightDouble > 0.0032808398953412072 && IsWidthValid && WidthDouble > 0.0032808398953412072 && IsGapValid && GapDouble > 0.0032808398953412072 && (!IsDistToThumdEnabled || IsDistToThumdValid && DistanceToThumbDouble > 0.0032808398953412072);
        }

        /// <summary>
        /// Keeps only the material tag types that pass ContainsAnalysisMaterialSharedParameter. The
        /// result is a new collection, so callers assign it to MaterialTagList to update the view.
        /// </summary>
        private ObservableCollection<Element> GetMaterialTagList()
        {
            return new ObservableCollection<Element>
                (new FilteredElementCollector(Document)
                .OfClass(typeof(FamilySymbol))
                .OfCategory(BuiltInCategory.OST_MaterialTags)
                .OfType<FamilySymbol>().Where(fs => ContainsAnalysisMaterialSharedParameter(fs)).ToList());
        }

        /// <summary>
        /// Opens the symbol's family as a separate family document and looks for a shared parameter
        /// with the fixed name. This runs once per symbol, so a family with several types is opened
        /// several times. An exception during the search counts as not found, and the family
        /// document is closed without saving in every case. EditFamily sits outside the try, so its
        /// failure reaches the caller.
        /// </summary>
        private bool ContainsAnalysisMaterialSharedParameter(FamilySymbol fs)
        {
            Document doc = Document.EditFamily(fs.Family);
            try
            {
                return new FilteredElementCollector(doc)
                .OfClass(typeof(SharedParameterElement))
                .OfType<SharedParameterElement>().Any(sp => sp.GetDefinition().Name == "Наименование аналитического материала");
            }
            catch
            {
                return false;
            }
            finally
            {
                doc.Close(false);
            }
        }
        #endregion

        #region Inner Type
        /// <summary>
        /// One entry of the style list, pairing a Style value with its localized display name.
        /// </summary>
        public class ComboBoxItem
        {
            private Style style;
            public Style Style
            {
                get { return style; }
                set { style = value; }
            }

            private string name;
            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            public ComboBoxItem(Style style)
            {
                Style = style;
                // Name is computed only here, so assigning Style later leaves the old name.
                Name = GetName(Style);
            }

            /// <summary>
            /// Unlisted values get the vertical-left text, which matches the image fallback in
            /// GetImageName.
            /// </summary>
            private string GetName(Style style)
            {
                switch (style)
                {
                    case Style.VertLeft:
                        return LocalizationManager.Translate2(MultiLangKey.ThumbStyleVerticalLeft); 
                    case Style.VertRight:
                        return LocalizationManager.Translate2(MultiLangKey.ThumbStyleVerticalRight);
                    case Style.HorTop:
                        return LocalizationManager.Translate2(MultiLangKey.ThumbStyleHorizontalTop);
                    case Style.HorBottom:
                        return LocalizationManager.Translate2(MultiLangKey.ThumbStyleHorizontalBottom);
                    case Style.HorCenter:
                        return LocalizationManager.Translate2(MultiLangKey.ThumbStyleHorizontalCenter);
                    case Style.VertCenter:
                        return LocalizationManager.Translate2(MultiLangKey.ThumbStyleVerticalCenter);
                    default:
                        return LocalizationManager.Translate2(MultiLangKey.ThumbStyleVerticalLeft);
                }
            }
        }
        #endregion
    }
}
