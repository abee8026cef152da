/*
 * Builds the editable state behind a toposolid properties panel in Revit. It takes a
 * ToposolidPropertiesBase snapshot and fills pick lists from the document: similar types, levels,
 * phases and existing instance comments. It then selects the entries that match the snapshot's
 * ids. Item setters keep matching id fields in step, raise change notifications for WPF bindings,
 * and recompute the offset through the wrapped base whenever the type or level changes. The
 * constructor must assign Document before any collector runs and must build every list before the
 * selections, because each selection is looked up in its list. ToToposolidProperiesBase turns the
 * current choices back into a new snapshot.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Autodesk.Revit.DB;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS.ViewEntities;
using UltimateTopographyEditTool.IoC;
using ElementType = Autodesk.Revit.DB.ElementType;
using Level = Autodesk.Revit.DB.Level;
using UnitUtils = Autodesk.Revit.DB.UnitUtils;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    /// <summary>
    /// View model bound by WPF; it wraps one ToposolidPropertiesBase and exposes selectable items
    /// together with their ids.
    /// </summary>
    internal class ToposolidProperties : INotifyPropertyChanged
    {
        /// <summary>
        /// Snapshot given to the constructor. It supplies the offset calculation, receives a new
        /// base elevation whenever the level changes, and provides BaseElevation and StartCondition
        /// when the choices are written back.
        /// </summary>
        private readonly ToposolidPropertiesBase _toposolidPropertiesBase;

        public ToposolidProperties(Document document, ToposolidPropertiesBase toposolidPropertiesBase)
        {
            _toposolidPropertiesBase = toposolidPropertiesBase;
            // Document is set first because every collector below reads the document field.
            Document = document;
            Autodesk.Revit.DB.ElementId typeId = toposolidPropertiesBase.TypeId;

            ElementId levelId = toposolidPropertiesBase.LevelId;
            BaseElevation = toposolidPropertiesBase.BaseElevation;
            MinPointElevation = toposolidPropertiesBase.MinPointElevation;
            CurveEdgeCondition = toposolidPropertiesBase.CurveEdgeCondition;

            // A stored condition of 0 is replaced by 2, so the setter picks the fixed-end label;
            // only 1 and 2 have labels.
            if (CurveEdgeCondition == 0)
                CurveEdgeCondition = 2;

            var comment = toposolidPropertiesBase.Comments;

            Mark = toposolidPropertiesBase.Mark;
            ElementId phaseCreatedId = toposolidPropertiesBase.PhaseCreated;
            ElementId phaseDemolishedId = toposolidPropertiesBase.PhaseDemolished;

            IsSucceed = false;

            ElementType eltype = document.GetElement(typeId) as ElementType;

            SelectedCategories = GetAllSelectedCategories();

            // The type matching ReferenceTypeId is left out of the choices; if the snapshot's own
            // TypeId equals it, the TypeItem lookup below finds nothing and falls back to an empty
            // placeholder with an invalid id.
            var allSimmilarTypes = GetAllSimillarTypesFromElementType(eltype).Where(x => !x.Id.Equals(toposolidPropertiesBase.ReferenceTypeId)).ToList();
            Types = new ListCollectionView(allSimmilarTypes);
            // Grouping by FamilyName gives the type list one header per family.
            Types.GroupDescriptions.Add(new PropertyGroupDescription(nameof(EnvType.FamilyName)));

            Levels = GetAllLevels();
            CreatedPhases = GetAllPhases();
            // The demolished list is built from the created list and ends with a "None" entry of
            // id 0.
            DemolishedPhases = PhasesForDemolished(CreatedPhases);

            Comments = GetAllComments(eltype);

            // Must run after Comments is filled, because it searches that collection and may add
            // to it.
            SelectedComment = GetOrCreateComment(comment);

            SelectedCategoryItem = SelectedCategories.DefaultIfEmpty(new EnvElementCategory()
                {
                    Id = Autodesk.Revit.DB.ElementId.InvalidElementId, Name = string.Empty
                })
                .First();

            // TypeItem is assigned before LevelItem, so the CalculateOffset in its setter returns
            // early while LevelItem is still null. The offset is first computed when LevelItem is
            // set on the next line, which also pushes that level's elevation into the snapshot.
            TypeItem = Enumerable.Where(Types.SourceCollection.Cast<EnvType>(), x => x.Id.Value == typeId.Value).DefaultIfEmpty(new EnvType{ Id = Autodesk.Revit.DB.ElementId.InvalidElementId, Name = string.Empty }).First();
            LevelItem = Levels.Where(x => x.Id.Value == levelId.Value).DefaultIfEmpty(new EnvLevel{Id = Autodesk.Revit.DB.ElementId.InvalidElementId, Name = string.Empty}).First();
            PhaseCreatedItem = CreatedPhases.Where(x => x.Id.Value == phaseCreatedId.Value).DefaultIfEmpty(new EnvPhase{Id = Autodesk.Revit.DB.ElementId.InvalidElementId, Name = string.Empty}).First();

            // Falls back to the "None" entry that PhasesForDemolished appends, so an unset or
            // unknown demolished phase shows as "None" rather than a blank placeholder. The
            // fallback argument is evaluated on every call, which relies on that entry existing.
            PhaseDemolishedItem = DemolishedPhases.Where(x => x.Id.Value == phaseDemolishedId.Value).DefaultIfEmpty(demolishedPhases.First(x => x.Id.Value == 0)).First();
        }

        /// <summary>
        /// Returns the first listed comment whose text equals customComment; otherwise it appends a
        /// new entry with that text to Comments and returns it, so the current text always has an
        /// item to select. For example, with Comments holding "A" and "B", passing "C" appends a
        /// third item "C". A null or empty text is added the same way.
        /// </summary>
        private EnvComment GetOrCreateComment(string customComment)
        {
            EnvComment? comment = default;
            bool isCommentFounded = default;

            if (Comments.Any())
            {
                var commentsFounded = Comments.Where(x => x.Text == customComment).ToList();

                if (commentsFounded.Any())
                {
                    comment = commentsFounded.First();
                    isCommentFounded = true;
                }
            }

            if (!isCommentFounded)
            {
                var newComment = new EnvComment { Text = customComment };
                Comments.Add(newComment);
                comment = newComment;
            }

            return comment;
        }

        /// <summary>
        /// The offset depends on both the chosen type and the chosen level; until both exist, the
        /// previous value stays. Called from the TypeItem and LevelItem setters.
        /// </summary>
        public void CalculateOffset()
        {
            if (TypeItem == null || LevelItem is null)
                return;

            Offset = _toposolidPropertiesBase.CalculateOffset(LevelItem.Id);
        }


        /// <summary>
        /// Creates a real Level at elevation 0 in doc; Revit only allows this inside an open
        /// transaction.
        /// </summary>
        private ElementId CreateNewLevelId(Document doc)
        {
            return Level.Create(doc, 0).Id;
        }

        /// <summary>
        /// Returns a single "Invalid" entry with an invalid id, which the constructor then selects
        /// as SelectedCategoryItem.
        /// </summary>
        private List<EnvElementCategory> GetAllSelectedCategories()
        {
            return new List<EnvElementCategory>()
            {
                new EnvElementCategory(){ Id = Autodesk.Revit.DB.ElementId.InvalidElementId, Name = "Invalid"}
            };
        }

        /// <summary>
        /// Gathers the non-empty instance comments of every non-type element whose type is among
        /// elementType's similar types, so the choices reflect comments already used on elements of
        /// related types. Duplicate texts collapse to the first one found; a null type gives an
        /// empty collection.
        /// </summary>
        private ObservableCollection<EnvComment> GetAllComments(ElementType? elementType)
        {
            ObservableCollection<EnvComment> comments = new ObservableCollection<EnvComment> ();
            var listComments = new List<EnvComment>();

            if (elementType != null)
            {
                var typesIds = elementType.GetSimilarTypes();
                var typesValues = typesIds.Select(x => x.Value).ToList();

                FilteredElementCollector nonTypeCol = new FilteredElementCollector(document);
                var elements = nonTypeCol.WhereElementIsNotElementType().ToElements();

                foreach (Element element in elements)
                {
                    var elementTypeId = element.GetTypeId();

                    if(elementTypeId == null)
                        continue;

                    // Elements without a type report InvalidElementId and are skipped before the
                    // type membership test.
                    if (elementTypeId == Autodesk.Revit.DB.ElementId.InvalidElementId)
                        continue;

                    // Ids are compared by their numeric Value against the list of similar type
                    // ids.
                    if (!typesValues.Contains(elementTypeId.Value))
                        continue;

                    var commentParameter = element.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

                    // A missing parameter and a null text both become empty and are skipped.
                    string? comment = commentParameter?.AsString() ?? string.Empty;
                    if (comment == string.Empty)
                        continue;

                    EnvComment envComment = new EnvComment { Text = comment };

                    listComments.Add(envComment);
                }
            }

            // Keeps one item per distinct text; for example, comments "A", "B", "A" become "A",
            // "B".
            var allCommentsGrouped = listComments.GroupBy(x => x.Text)
                .Select(x => x.FirstOrDefault());
            
            listComments = allCommentsGrouped.ToList();

            return new ObservableCollection<EnvComment>(listComments);
        }

        /// <summary>
        /// Turns each similar type into an EnvType with its id, name, family name and a 42 by 42
        /// preview image; a null type gives an empty list.
        /// </summary>
        private List<EnvType> GetAllSimillarTypesFromElementType(ElementType? elementType)
        {
            List<EnvType> envTypes = new List<EnvType>();
            ElementType? eltypeSimillar = default;
            EnvType? envType = default;

            System.Drawing.Size size = new System.Drawing.Size(42, 42);
            System.Drawing.Bitmap? bitmapResource = null;

            if (elementType != null)
            {
                foreach (var item in elementType.GetSimilarTypes().ToList())
                {
                    eltypeSimillar = document.GetElement(item) as ElementType;

                    envType = new EnvType();

                    envType.Id = eltypeSimillar.Id;
                    envType.Name = eltypeSimillar.Name;
                    
                    bitmapResource = eltypeSimillar.GetPreviewImage(size);

                    // Types without a preview keep Picture unset.
                    if (bitmapResource != null)
                        envType.Picture = SetProjectBasePoint.Common.Converters.ImageConverterFromResource(bitmapResource);

                    envType.FamilyName = eltypeSimillar.FamilyName;

                    envTypes.Add(envType);
                }
            }
            return envTypes;
        }

        /// <summary>
        /// Lists every Level element in the document in collector order, keeping only name and id.
        /// </summary>
        private List<EnvLevel> GetAllLevels()
        {
            List<EnvLevel> tempLevels = new List<EnvLevel>();
            EnvLevel? envLevel = default;

            FilteredElementCollector colLevels = new FilteredElementCollector(document);

            colLevels.OfClass(typeof(Level));

            foreach (Element item in colLevels.ToList())
            {
                envLevel = new EnvLevel();

                envLevel.Name = item.Name;
                envLevel.Id = item.Id;
                
                tempLevels.Add(envLevel);
            }

            return tempLevels;
        }

        /// <summary>
        /// Lists every Phase with its PHASE_SEQUENCE_NUMBER as OrderIndex, using 0 when the
        /// parameter is missing. Sorting by that index means the OrderIndex comparisons in
        /// IsValidPhaseOrder follow the project's phase sequence.
        /// </summary>
        private List<EnvPhase> GetAllPhases()
        {
            List<EnvPhase> endPhases = new List<EnvPhase>();

            var col = new FilteredElementCollector(document);
            EnvPhase? envPhase = default;

            foreach (Element el in col.OfClass(typeof(Phase)).ToList())
            {
                envPhase = new EnvPhase();
                envPhase.Name = el.Name;
                envPhase.Id = el.Id;

                envPhase.OrderIndex = el.get_Parameter(BuiltInParameter.PHASE_SEQUENCE_NUMBER)?.AsInteger() ?? 0;

                endPhases.Add(envPhase);
            }

            endPhases = endPhases.OrderBy(x => x.OrderIndex).ToList();

            return endPhases;
        }

        /// <summary>
        /// Copies each phase into a new EnvPhase, so items here are separate instances from those
        /// in CreatedPhases and must be matched by id, not by reference.
        /// </summary>
        private List<EnvPhase> PhasesForDemolished(List<EnvPhase> phases)
        {
            List<EnvPhase> returnPhases = new List<EnvPhase>();
            EnvPhase? envPhase = default;

            foreach (var phase in phases)
            {
                envPhase = new EnvPhase();
                envPhase.Name = phase.Name;
                envPhase.OrderIndex = phase.OrderIndex;
                envPhase.Id = phase.Id;

                returnPhases.Add(envPhase);
            }

            returnPhases = returnPhases.OrderBy(x => x.OrderIndex).ToList();

            // OrderIndex is Count + 1 after sorting: with three phases, "None" gets 4, which sorts
            // after phases numbered 1 to 3 and so passes the order check against any created phase
            // in that range. Id 0 marks this entry for the constructor's fallback.
            returnPhases.Add(new EnvPhase
            {
                Name = "None",
                Id = new ElementId(0L),
                OrderIndex = returnPhases.Count + 1
            });

            return returnPhases;
        }

        /// <summary>
        /// The handler is copied to a local first so it cannot become null between the check and
        /// the call.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? name = null)
        {
            PropertyChangedEventHandler? handler = PropertyChanged;

            if (handler is null)
                return;

            handler(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Reports false when the demolished phase comes before the created phase by OrderIndex.
        /// isCreatedPhase says which side the user changed, and that side is reset to the phase
        /// matching the other side's id. For example, created order 3 and demolished order 2 with
        /// isCreatedPhase true moves the created phase to the demolished phase, making the orders
        /// equal. If no id matches, an empty placeholder with an invalid id is selected.
        /// </summary>
        public bool IsValidPhaseOrder(bool isCreatedPhase)
        {
            bool isValid = true;

            int createdPhaseOrder = PhaseCreatedItem.OrderIndex;
            if (PhaseDemolishedItem.OrderIndex < createdPhaseOrder)
            {
                isValid = false;

                if (isCreatedPhase)
                {
                    PhaseCreatedItem = CreatedPhases
                        .Where(x => x.Id.Value == phaseDemolishedId.Value)
                        .DefaultIfEmpty(new EnvPhase
                        {
                            Id = Autodesk.Revit.DB.ElementId.InvalidElementId, Name = string.Empty
                        }).First();
                }
                else
                {
                    PhaseDemolishedItem = DemolishedPhases
                        .Where(x => x.Id.Value == phaseCreatedId.Value)
                        .DefaultIfEmpty(new EnvPhase
                        {
                            Id = Autodesk.Revit.DB.ElementId.InvalidElementId, Name = string.Empty
                        }).First();
                }
            }

            return isValid;
        }

        /// <summary>
        /// Builds a new snapshot from the current choices. The comment comes from
        /// selectedCommentString, so free text set through SelectedCommentString is used even
        /// without a matching item. BaseElevation and StartCondition come from the wrapped snapshot
        /// as it stands now.
        /// </summary>
        public ToposolidPropertiesBase ToToposolidProperiesBase()
        {
            return new ToposolidPropertiesBase(Document)
            {
                TypeId = this.TypeItem.Id,
                LevelId = this.LevelItem.Id,
                CurveEdgeCondition = this.curveEdgeCondition,
                Comments = selectedCommentString,
                Mark = this.Mark,
                PhaseCreated = phaseCreatedId,
                PhaseDemolished = phaseDemolishedId,
                BaseElevation = _toposolidPropertiesBase.BaseElevation,
                StartCondition = _toposolidPropertiesBase.StartCondition
            };
        }

        #region properties

        /// <summary>
        /// Component path to the icon inside the executing assembly, built from that assembly's
        /// name.
        /// </summary>
        public string IconUri => $"/{System.Reflection.Assembly.GetExecutingAssembly().GetName().Name};component/Entities/ViewEntitiesNS/RevitWindowsNS/InnerViews/TypePropertiesViewNS/Assets/EnvironmentToposolidProperties.png";

        private bool isSucceed;

        /// <summary>
        /// Item setters raise a change for IsSucceed without altering it, so bindings re-read the
        /// flag after each selection.
        /// </summary>
        public bool IsSucceed
        {
            get => isSucceed;
            set
            {
                isSucceed = value;
                OnPropertyChanged();
            }
        }

        EnvPhase phaseDemolishedItem;

        /// <summary>
        /// Also updates phaseDemolishedId, which IsValidPhaseOrder and ToToposolidProperiesBase
        /// read; a null value throws here.
        /// </summary>
        public EnvPhase PhaseDemolishedItem
        {
            get => phaseDemolishedItem;
            set
            {
                phaseDemolishedItem = value;
                phaseDemolishedId = phaseDemolishedItem.Id;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsSucceed));
            }
        }

        List<EnvPhase> demolishedPhases;

        public List<EnvPhase> DemolishedPhases
        {
            get => demolishedPhases;
            set
            {
                demolishedPhases = value;
                OnPropertyChanged();
            }
        }

        EnvPhase phaseCreatedItem;

        /// <summary>
        /// Keeps phaseCreatedId in step with the selected item for the same readers.
        /// </summary>
        public EnvPhase PhaseCreatedItem
        {
            get => phaseCreatedItem;
            set
            {
                phaseCreatedItem = value;
                phaseCreatedId = phaseCreatedItem.Id;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsSucceed));
            }
        }

        List<EnvPhase> createdPhases;

        public List<EnvPhase> CreatedPhases
        {
            get => createdPhases;
            set
            {
                createdPhases = value;
                OnPropertyChanged();
            }
        }

        string? mark;

        public string? Mark
        {
            get => mark;
            set
            {
                mark = value;
                OnPropertyChanged();
            }
        }

        EnvComment? selectedComment;

        /// <summary>
        /// Copies the item's text into selectedCommentString, which is the value written back to
        /// the snapshot.
        /// </summary>
        public EnvComment? SelectedComment
        {
            get => selectedComment;
            set
            {
                selectedComment = value;

                selectedCommentString = selectedComment.Text;

                OnPropertyChanged();
            }
        }

        string? selectedCommentString;

        public string? SelectedCommentString
        {
            get => selectedCommentString;
            set
            {
                selectedCommentString = value;
                OnPropertyChanged(nameof(selectedComment));
            }
        }

        ObservableCollection<EnvComment> comments;

        public ObservableCollection<EnvComment> Comments
        {
            get => comments;
            set
            {
                comments = value;
                OnPropertyChanged();
            }
        }

        int curveEdgeCondition;

        /// <summary>
        /// Stores the value and refreshes the localized label from the resolved IMultiLangManager:
        /// 1 maps to free end and 2 to fixed end, and any other value keeps the previous label.
        /// </summary>
        public int CurveEdgeCondition
        {
            get => curveEdgeCondition;
            set
            {
                curveEdgeCondition = value;

                var mlManager = IoCContainer.ResolveMain<IMultiLangManager>();

                switch (curveEdgeCondition)
                {
                    case 1:

                        curveEdgeConditionString = mlManager.GetValue(MultiLangKey.SpotCurveEdgeConditionFreeEnd);
                        break;

                    case 2:
                        curveEdgeConditionString =
                            mlManager.GetValue(MultiLangKey.SpotCurveEdgeConditionFixedEnd);
                        break;
                }

                OnPropertyChanged(nameof(OffsetWithUnits));
                OnPropertyChanged(nameof(CurveEdgeCondition));
            }
        }

        string? curveEdgeConditionString;

        public string? CurveEdgeConditionString => curveEdgeConditionString;

        double offset;

        /// <summary>
        /// Offset is in Revit internal units. The setter also formats it as a length with the
        /// document's display units and caches the text for OffsetWithUnits, so document must be
        /// set before the first assignment.
        /// </summary>
        public double Offset
        {
            get => offset;
            set
            {
                offset = value;
                offsetWithUnits = UnitFormatUtils.Format(document.GetUnits(), SpecTypeId.Length, offset, false);
                OnPropertyChanged();
                OnPropertyChanged(nameof(OffsetWithUnits));
            }
        }

        string offsetWithUnits;

        public string OffsetWithUnits => offsetWithUnits;

        EnvLevel? levelItem;

        /// <summary>
        /// Besides updating levelId, sends the chosen level's project elevation to the snapshot,
        /// using 0 when the id is not a Level (such as the placeholder). It then recalculates the
        /// offset, so the new elevation is in place before CalculateOffset runs.
        /// </summary>
        public EnvLevel? LevelItem
        {
            get => levelItem;
            set
            {
                levelItem = value;
                levelId = levelItem.Id;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsSucceed));

                _toposolidPropertiesBase.SetBaseElevation(Document.GetElement(LevelItem.Id) is Level level ? level.ProjectElevation : 0);

                CalculateOffset();
            }
        }

        ElementId levelId;

        public ElementId LevelId
        {
            get => levelId;
            private set => levelId = value;
        }

        double baseElevation;

        /// <summary>
        /// Holds the snapshot's elevation from construction; later level changes update the
        /// snapshot, not this property.
        /// </summary>
        public double BaseElevation
        {
            get => baseElevation;
            set => baseElevation = value;
        }

        List<EnvLevel> levels;

        public List<EnvLevel> Levels
        {
            get => levels;
            set
            {
                levels = value;
                OnPropertyChanged();
            }
        }

        EnvType typeItem;

        /// <summary>
        /// Updates typeId and recalculates the offset, which returns early while no level is
        /// selected.
        /// </summary>
        public EnvType? TypeItem
        {
            get => typeItem;
            set
            {
                typeItem = value;
                typeId = typeItem.Id;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsSucceed));

                CalculateOffset();
            }
        }

        ElementId typeId;

        public ElementId TypeId => typeId;

        ListCollectionView types;

        public ListCollectionView? Types
        {
            get => types;
            set
            {
                types = value;
                OnPropertyChanged();
            }
        }

        EnvElementCategory selectedCategoryItem;

        /// <summary>
        /// Keeps selectedCategoryId in step with the selected item.
        /// </summary>
        public EnvElementCategory SelectedCategoryItem
        {
            get => selectedCategoryItem;
            set
            {
                selectedCategoryItem = value;
                selectedCategoryId = selectedCategoryItem.Id;
                OnPropertyChanged();
            }
        }

        ElementId selectedCategoryId;

        public ElementId SelectedCategoryId => selectedCategoryId;

        List<EnvElementCategory> selectedCategories;

        public List<EnvElementCategory> SelectedCategories
        {
            get => selectedCategories;
            set
            {
                selectedCategories = value;
                OnPropertyChanged();
            }
        }

        Document document;

        public Document Document
        {
            get => document;
            set
            {
                document = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// phaseCreatedId and phaseDemolishedId are written only by the phase item setters, which
        /// keeps each id matching its item.
        /// </summary>
        ElementId phaseCreatedId;

        public ElementId PhaseCreatedId => phaseCreatedId;

        ElementId phaseDemolishedId;

        public ElementId PhaseDemolishedId => phaseDemolishedId;


        /// <summary>
        /// Copied from the snapshot by the constructor; it is not part of the snapshot written
        /// back.
        /// </summary>
        public double MinPointElevation { get; set; }

        #endregion

    }
}
