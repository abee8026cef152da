/*
 * Serves as a WPF-bindable model of one Revit toposolid's instance properties, built from a
 * ToposolidPropertiesBase and written back into a new one. The constructor reads the stored ids
 * and values, fills pick lists from the document (similar types, levels, instance comments,
 * phases) and selects the matching items. Selecting an item copies its Id into a backing field
 * that the export reads. Changing the level or type recomputes Offset through the wrapped base
 * object. IsValidPhaseOrder keeps demolition from coming before creation, and
 * ToToposolidProperiesBase packs the edited values into a fresh base object.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using UltimateTopographyEditTool.Entities;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS.ImageConverter;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS.ViewEntities;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS
{
    internal class ToposolidProperties : INotifyPropertyChanged
    {
        private readonly ToposolidPropertiesBase _toposolidPropertiesBase;

        #region Свойства
        /// <summary>
        /// Pack URI built from the running assembly's name, so the icon resolves to the
        /// 32_viewProperties.png resource compiled into that same assembly.
        /// </summary>
        public string IconUri
        {
            get
            {
                return $"pack://application:,,,/{Assembly.GetExecutingAssembly().GetName().Name};" +
                    "component/Images/32_viewProperties.png";
            }
        }

        private bool isSucceed;
        public bool IsSucceed
        {
            get => isSucceed;
            set
            {
                isSucceed = value;
                OnPropertyChanged();
            }
        }

        private EnvPhase phaseDemolishedItem;
        /// <summary>
        /// Value must not be null because its Id is read. PhaseDemolishedId mirrors the selected
        /// item's Id and is what IsValidPhaseOrder and the export read.
        /// </summary>
        public EnvPhase PhaseDemolishedItem
        {
            get => phaseDemolishedItem;
            set
            {
                phaseDemolishedItem = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(PhaseDemolishedId));
                phaseDemolishedId = phaseDemolishedItem.Id;
            }
        }

        private List<EnvPhase> demolishedPhases;
        public List<EnvPhase> DemolishedPhases
        {
            get => demolishedPhases;
            set
            {
                demolishedPhases = value;
                OnPropertyChanged();
            }
        }

        private EnvPhase phaseCreatedItem;
        /// <summary>
        /// Value must not be null. PhaseCreatedId mirrors the selected item's Id for the
        /// phase-order check and the export.
        /// </summary>
        public EnvPhase PhaseCreatedItem
        {
            get => phaseCreatedItem;
            set
            {
                phaseCreatedItem = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(PhaseCreatedId));
                phaseCreatedId = phaseCreatedItem.Id;
            }
        }

        private List<EnvPhase> createdPhases;
        public List<EnvPhase> CreatedPhases
        {
            get => createdPhases;
            set
            {
                createdPhases = value;
                OnPropertyChanged();
            }
        }

        private string mark;
        public string Mark
        {
            get => mark;
            set
            {
                mark = value;
                OnPropertyChanged();
            }
        }

        private EnvComment selectedComment;
        /// <summary>
        /// Copies the comment's Text into selectedCommentString, which is the text exported.
        /// Editing SelectedCommentString afterwards changes the export without touching the
        /// selected EnvComment.
        /// </summary>
        public EnvComment SelectedComment
        {
            get => selectedComment;
            set
            {
                selectedComment = value;
                OnPropertyChanged();
                selectedCommentString = selectedComment.Text;
            }
        }

        private string selectedCommentString;
        public string SelectedCommentString
        {
            get => selectedCommentString;
            set
            {
                selectedCommentString = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<EnvComment> comments;
        public ObservableCollection<EnvComment> Comments
        {
            get => comments;
            set
            {
                comments = value;
                OnPropertyChanged();
            }
        }

        private int curveEdgeCondition;
        /// <summary>
        /// Maps the stored code to a localized label: 1 gives the exclude text and 2 the include
        /// text. Any other value leaves the previous label in place. A label is fetched from the
        /// resolved multi-language manager on every set.
        /// </summary>
        public int CurveEdgeCondition
        {
            get => curveEdgeCondition;
            set
            {
                curveEdgeCondition = value;
                var multilangManager = IoCContainer.ResolveMain<IMultiLangManager>();
                switch (curveEdgeCondition)
                {
                    case 1:
                        curveEdgeConditionString = multilangManager.GetValue(MultiLangKey.CURVEEDGECONDITIONEXCLUDE);
                        break;
                    case 2:
                        curveEdgeConditionString = multilangManager.GetValue(MultiLangKey.CURVEEDGECONDITIONINCLUDE);
                        break;
                    default:
                        break;
                }

                OnPropertyChanged();
                OnPropertyChanged(nameof(CurveEdgeConditionString));
            }
        }

        private string curveEdgeConditionString;
        public string CurveEdgeConditionString => curveEdgeConditionString;

        private double offset;
        /// <summary>
        /// Value is in Revit internal length units. The formatted OffsetWithUnits uses the
        /// document's unit settings, so Document must be set before Offset is assigned.
        /// </summary>
        public double Offset
        {
            get => offset;
            set
            {
                offset = value;
                OnPropertyChanged();
                // The final false argument formats the value as a display string rather than one
                // meant for editing.
                offsetWithUnits = UnitFormatUtils.Format(document.GetUnits(), SpecTypeId.Length, offset, false);
                OnPropertyChanged(nameof(OffsetWithUnits));
            }
        }

        private string offsetWithUnits;
        public string OffsetWithUnits => offsetWithUnits;

        private EnvLevel levelItem;
        /// <summary>
        /// Value must not be null. Besides storing the id, it pushes the level's elevation into the
        /// wrapped base object and then recomputes Offset from it.
        /// </summary>
        public EnvLevel LevelItem
        {
            get => levelItem;
            set
            {
                levelItem = value;
                OnPropertyChanged();
                levelId = levelItem.Id;
                OnPropertyChanged(nameof(LevelId));
                // Uses the level's ProjectElevation when the id resolves to a Level. The
                // InvalidElementId placeholder the constructor can pick resolves to nothing, so
                // the base elevation becomes 0.
                _toposolidPropertiesBase.SetBaseElevation((Document.GetElement(LevelItem.Id) is Level level) ? level.ProjectElevation : 0);
                CalculateOffset();
            }
        }

        private List<EnvLevel> levels;
        public List<EnvLevel> Levels
        {
            get => levels;
            set
            {
                levels = value;
                OnPropertyChanged();
            }
        }

        private EnvType typeItem;
        /// <summary>
        /// Value must not be null. During construction TypeItem is set while LevelItem is still
        /// null, so that CalculateOffset call returns without doing anything.
        /// </summary>
        public EnvType TypeItem
        {
            get => typeItem;
            set
            {
                typeItem = value;
                OnPropertyChanged();
                typeId = typeItem.Id;
                CalculateOffset();
                OnPropertyChanged(nameof(TypeId));
            }
        }

        private ListCollectionView types;
        public ListCollectionView Types
        {
            get => types;
            set
            {
                types = value;
                OnPropertyChanged();
            }
        }

        private ElementId selectedCategoryId;

        private EnvElementCategory selectedCategoryItem;
        public EnvElementCategory SelectedCategoryItem
        {
            get => selectedCategoryItem;
            set
            {
                selectedCategoryItem = value;
                OnPropertyChanged();
                selectedCategoryId = selectedCategoryItem.Id;
            }
        }

        private List<EnvElementCategory> selectedCategories;
        public List<EnvElementCategory> SelectedCategories
        {
            get => selectedCategories;
            set
            {
                selectedCategories = value;
                OnPropertyChanged();
            }
        }

        private Document document;
        public Document Document
        {
            get => document;
            set
            {
                document = value;
                OnPropertyChanged();
            }
        }

        private ElementId phaseCreatedId;
        public ElementId PhaseCreatedId => phaseCreatedId;

        private ElementId phaseDemolishedId;
        public ElementId PhaseDemolishedId => phaseDemolishedId;

        private ElementId levelId;
        public ElementId LevelId
        {
            get => levelId;
            private set => levelId = value;
        }

        private ElementId typeId;
        public ElementId TypeId => typeId;

        private double baseElevation;
        public double BaseElevation
        {
            get => baseElevation;
            set => baseElevation = value;
        }

        private double minPointElevation;
        public double MinPointElevation
        {
            get => minPointElevation;
            set => minPointElevation = value;
        }
        #endregion

        #region Конструкторы
        /// <summary>
        /// Order matters: Document is assigned first because every list helper and the Offset
        /// setter read the document field.
        /// </summary>
        public ToposolidProperties(Document document, ToposolidPropertiesBase toposolidPropertiesBase)
        {
            Document = document;
            _toposolidPropertiesBase = toposolidPropertiesBase;
            var typeId = toposolidPropertiesBase.TypeId;
            var levelId = toposolidPropertiesBase.LevelId;
            var phaseCreatedId = toposolidPropertiesBase.PhaseCreated;
            var phaseDemolishedId = toposolidPropertiesBase.PhaseDemolished;
            BaseElevation = toposolidPropertiesBase.BaseElevation;
            CurveEdgeCondition = toposolidPropertiesBase.CurveEdgeCondition;
            MinPointElevation = toposolidPropertiesBase.MinPointElevation;
            // A stored curve-edge code of 0 is treated as unset and replaced with 2, which maps to
            // the include label.
            if (CurveEdgeCondition == 0)
                CurveEdgeCondition = 2;
            var customComment = toposolidPropertiesBase.Comments;
            IsSucceed = false;
            var elementType = document.GetElement(typeId) as ElementType;
            // Of all the types similar to the current one, only the entry whose Id equals
            // ReferenceTypeId is kept, so the list holds that reference type or nothing.
            var types = GetAllSimillarTypesFromElementType(elementType).Where(a => 
            a.Id.Equals(toposolidPropertiesBase.ReferenceTypeId) == true).ToList();
            Types = new ListCollectionView(types);
            // Groups the type list by family name for display.
            Types.GroupDescriptions.Add(new PropertyGroupDescription("FamilyName"));
            // When the stored typeId is not in the filtered list, a placeholder with
            // InvalidElementId and an empty name is selected instead of leaving TypeItem null.
            TypeItem = Types.SourceCollection.Cast<EnvType>().Where(x => x.Id.Value == typeId.Value).DefaultIfEmpty
                (new EnvType { Id=ElementId.InvalidElementId, Name=string.Empty}).First();
            Levels = GetAllLevels();
            // Falls back to the same kind of invalid placeholder. The LevelItem setter then sets
            // the base elevation to 0 and computes the offset.
            LevelItem = Levels.Where(x => x.Id.Value == levelId.Value).DefaultIfEmpty
                (new EnvLevel { Id = ElementId.InvalidElementId, Name=string.Empty}).First();
            Comments = GetAllComments(elementType);
            // Comments must be filled first: the stored comment is matched against it, or appended
            // to it.
            SelectedComment = GetOrCreateComment(customComment);
            Mark = toposolidPropertiesBase.Mark;
            SelectedCategories = GetAllSelectedCategories();
            SelectedCategoryItem = SelectedCategories.DefaultIfEmpty
                (new EnvElementCategory { Id = ElementId.InvalidElementId, Name = string.Empty}).First();
            CreatedPhases = GetAllPhases();
            PhaseCreatedItem = CreatedPhases.Where(x => x.Id.Value == phaseCreatedId.Value).DefaultIfEmpty
                (new EnvPhase { Id = ElementId.InvalidElementId, Name = string.Empty }).First();
            // The demolished list is a copy of the created list plus a trailing "none" entry with
            // Id 0.
            DemolishedPhases = PhasesForDemolished(createdPhases);
            // When the stored demolished phase is not in the list, the "none" entry (Id 0) is
            // selected. That entry is always present because PhasesForDemolished appends it.
            PhaseDemolishedItem = DemolishedPhases.Where(x => x.Id.Value == phaseDemolishedId.Value).DefaultIfEmpty
                (demolishedPhases.First(x => x.Id.Value == 0)).First();
        }
        #endregion

        #region Методы
        /// <summary>
        /// Returns the first comment whose Text equals customComment. Otherwise it appends a new
        /// EnvComment with that text to Comments and returns it. Example: with Comments holding "A"
        /// and "B", passing "B" returns the existing "B", while passing "C" adds a third entry.
        /// </summary>
        private EnvComment GetOrCreateComment(string customComment)
        {
            EnvComment envComment = null;
            var flag = false;

            if (Comments.Any())
            {
                var existComments = Comments.Where(x => x.Text == customComment).ToList();
                if (existComments.Any())
                {
                    envComment = existComments.First();
                    flag = true;
                }
            }

            if(flag == false)
            {
                var comment = new EnvComment { Text = customComment };
                Comments.Add(comment);
                envComment = comment;
            }

            return envComment;
        }
        /// <summary>
        /// Skips the calculation until both a type and a level are selected, then takes the offset
        /// from the wrapped base object relative to the selected level.
        /// </summary>
        public void CalculateOffset()
        {
            if (TypeItem == null || LevelItem == null)
                return;
            Offset = _toposolidPropertiesBase.CalculateOffset(levelItem.Id);
        }

        /// <summary>
        /// Creates a level at elevation 0. Revit requires an open transaction for this call.
        /// </summary>
        private ElementId CreateNewLevelId(Document doc)
        {
            return Level.Create(doc, 0).Id;
        }

        /// <summary>
        /// Returns a single placeholder entry with InvalidElementId. This becomes the constructor's
        /// default category selection.
        /// </summary>
        private List<EnvElementCategory> GetAllSelectedCategories()
        {
            var list = new List<EnvElementCategory>();
            list.Add(new EnvElementCategory { Id = ElementId.InvalidElementId, Name = "<Выберите элемент>" });
            return list;
        }

        /// <summary>
        /// Gathers the instance comments already used on elements of any type similar to
        /// elementType. The result is empty when elementType is null.
        /// </summary>
        private ObservableCollection<EnvComment> GetAllComments(ElementType elementType)
        {
            var collection = new ObservableCollection<EnvComment>();
            var comments = new List<EnvComment>();

            if(elementType != null)
            {
                var simillarTypeIds = elementType.GetSimilarTypes().ToList();
                var simillarTypeIdIntValues = simillarTypeIds.Select(x => x.Value).ToList();

                var collector = new FilteredElementCollector(document);
                // Scans every non-type element in the document. The type-id check below does the
                // actual filtering, so this cost grows with model size.
                foreach (var element in collector.WhereElementIsNotElementType().ToElements())
                {
                    var typeId = element.GetTypeId();
                    if (typeId != null && typeId != ElementId.InvalidElementId)
                    {
                        if (simillarTypeIdIntValues.Contains(typeId.Value))
                        {
                            var value = element.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.AsString() ?? String.Empty;
                            
                            // Missing parameters and blank comments are both reduced to an empty
                            // string here and skipped.
                            if (value != string.Empty)
                            {
                                var envComment = new EnvComment { Text = value };
                                comments.Add(envComment);
                            }
                        }
                    }
                }
            }

            // Removes duplicate texts and keeps the first of each. Example: elements commented
            // "A", "B", "A" give the two entries "A" and "B".
            comments = comments.GroupBy(x => x.Text).Select(x => x.FirstOrDefault()).ToList();
            return new ObservableCollection<EnvComment>(comments);
        }

        /// <summary>
        /// Wraps each type similar to elementType in an EnvType with its id, name, family name and,
        /// when Revit can render one, a 32x32 preview image.
        /// </summary>
        private List<EnvType> GetAllSimillarTypesFromElementType(ElementType elementType)
        {
            var types = new List<EnvType>();
            var size = new System.Drawing.Size(32, 32);
            System.Drawing.Bitmap preview = null;

            if (elementType != null)
            {
                var simillarTypeIds = elementType.GetSimilarTypes().ToList();
                foreach (var id in simillarTypeIds)
                {
                    var type = document.GetElement(id) as ElementType;
                    var envType = new EnvType();
                    envType.Id = type.Id;
                    // GetPreviewImage can return null, and then Picture is left unset.
                    preview = type.GetPreviewImage(size);
                    envType.Name = type.Name;
                    if (preview != null)
                        envType.Picture = ImageConverter.ImageConverter.ImageConverterFromResource(preview);
                    envType.FamilyName = type.FamilyName;

                    types.Add(envType);
                }
            }
            return types;
        }

        /// <summary>
        /// Lists every level in collector order, unsorted, as name and id pairs.
        /// </summary>
        private List<EnvLevel> GetAllLevels()
        {
            var levels = new List<EnvLevel>();

            var collector = new FilteredElementCollector(document).OfClass(typeof(Level)).ToList();
            foreach(var element in collector)
            {
                var envLevel = new EnvLevel();
                envLevel.Name = element.Name;
                envLevel.Id = element.Id;
                levels.Add(envLevel);
            }

            return levels;
        }

        /// <summary>
        /// Lists every phase, ordered by its phase sequence number. A phase without that parameter
        /// gets index 0 and sorts first.
        /// </summary>
        private List<EnvPhase> GetAllPhases()
        {
            var phases = new List<EnvPhase>();

            var collector = new FilteredElementCollector(document).OfClass(typeof(Phase)).ToList();
            foreach(var element in collector)
            {
                var envPhase = new EnvPhase();
                envPhase.Id = element.Id;
                envPhase.Name = element.Name;
                envPhase.OrderIndex = element.get_Parameter(BuiltInParameter.PHASE_SEQUENCE_NUMBER)?.AsInteger() ?? 0;
                phases.Add(envPhase);
            }
            phases = phases.OrderBy(x => x.OrderIndex).ToList();

            return phases;
        }

        /// <summary>
        /// Copies each phase into a new EnvPhase, so the created and demolished lists never share
        /// item instances. It then appends a "none" entry.
        /// </summary>
        private List<EnvPhase> PhasesForDemolished(List<EnvPhase> phases)
        {
            var newPhases = new List<EnvPhase>();

            foreach(var phase in phases)
            {
                var envPhase = new EnvPhase();
                envPhase.Name = phase.Name;
                envPhase.Id = phase.Id;
                envPhase.OrderIndex = phase.OrderIndex;
                newPhases.Add(envPhase);
            }
            newPhases = newPhases.OrderBy(x => x.OrderIndex).ToList();
            // The "none" entry takes Id 0 and an index one past the count. Example: phases indexed
            // 1, 2, 3 give "none" index 4, so it sorts after every phase and always passes the
            // order check.
            newPhases.Add(new EnvPhase { Name = "Отсутствует", Id = new ElementId(0), OrderIndex = 
                newPhases.Count + 1});

            return newPhases;
        }
        #endregion

        #region События
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name when no name is passed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Returns false when the demolished phase's index is lower than the created phase's, and
        /// in that case moves one side so both name the same phase. isCreatedPhase tells which side
        /// the user just changed, and the other side is moved.
        /// </summary>
        public bool IsValidPhaseOrder(bool isCreatedPhase)
        {
            int orderIndex;
            var valid = true;

            orderIndex = PhaseCreatedItem.OrderIndex;

            // Example: created index 3 and demolished index 2 is invalid. Equal indices, or
            // demolished "none" at index n+1, are valid.
            if (PhaseDemolishedItem.OrderIndex < orderIndex)
            {
                valid = false;

                // The demolished phase was changed, so created is snapped to that phase. The
                // lookup uses phaseDemolishedId, which the PhaseDemolishedItem setter keeps in
                // step with the item.
                if (isCreatedPhase == false)
                {
                    PhaseCreatedItem = CreatedPhases.Where(x => x.Id.Value == phaseDemolishedId.Value).DefaultIfEmpty
                        (new EnvPhase { Id = ElementId.InvalidElementId, Name = string.Empty }).First();
                }
                else
                {
                    // The created phase was changed, so demolished is snapped to the same phase
                    // id. It falls back to an invalid placeholder if that id is not found.
                    PhaseDemolishedItem = DemolishedPhases.Where(x => x.Id.Value == phaseCreatedId.Value).DefaultIfEmpty
                        (new EnvPhase { Id = ElementId.InvalidElementId, Name = string.Empty }).First();
                }
            }

            return valid;
        }

        /// <summary>
        /// Builds a new base object from the current selections. Type and level come from the
        /// selected items, the comment from selectedCommentString, and the phases from the mirrored
        /// ids. BaseElevation and StartCondition are read from the wrapped base object rather than
        /// from this class's properties.
        /// </summary>
        public ToposolidPropertiesBase ToToposolidProperiesBase()
        {
            return new ToposolidPropertiesBase(Document)
            {
                TypeId = TypeItem.Id,
                LevelId = LevelItem.Id,
                CurveEdgeCondition = curveEdgeCondition,
                Comments = selectedCommentString,
                Mark = Mark,
                PhaseCreated = phaseCreatedId,
                PhaseDemolished = phaseDemolishedId,
                BaseElevation = _toposolidPropertiesBase.BaseElevation,
                StartCondition = _toposolidPropertiesBase.StartCondition
            };
        }
        #endregion
    }
}
