/*
 * Builds the WPF binding state for a topography solid's type properties, starting from a stored
 * TopoSolidSettings and the Revit document. The constructor reads the stored values, fills the
 * pick lists (categories, types similar to the stored one whose name starts with the connector
 * prefix, levels, phases and existing instance comments), and then selects the entries whose ids
 * match the stored ones, using placeholders when nothing matches. Changing the level or type
 * recomputes the offset through the shared settings object. The level change also writes the level
 * elevation back into that object. ValidatePhaseOrder keeps the demolished phase from coming
 * before the created phase. BuildEditData copies the current selections into a fresh settings
 * object.
 */
using Autodesk.Revit.DB;
using BaseUtils.Common;
using BaseUtils.Common.Geometry;
using BaseUtils.Common.Geometry.IfcFormat;
using ModelingTools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS.ImageConverter;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS.ViewEntities;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

//ViewModel
internal sealed partial class TypePropertiesViewModel : INotifyPropertyChanged
{
    #region Private Filds
    /// <summary>
    /// Shared with the caller and changed, not only read. The LevelItem setter writes the min point
    /// elevation into it, UpdateOffset reads the relative elevation from it, and BuildEditData
    /// takes base elevation and kind from it.
    /// </summary>
    private readonly TopoSolidSettings _model;

    public event PropertyChangedEventHandler PropertyChanged;

    private Document _document;
    private double _baseElevation;
    private double _minPointElevation;

    private ElementId _selectedCategoryId;
    private EnvElementCategory _selectedCategory;
    private List<EnvElementCategory> _categories;

    private ElementId _typeId;
    private EnvType _type;
    private ListCollectionView _types;

    private ElementId _levelId;
    private EnvLevel _level;
    private List<EnvLevel> _levels;
    private double _offset;
    private string _offsetWithUnits;
    private string _comment;
    /// <summary>
    /// Holds the settings' layer count. The constructor replaces a stored 0 with 2, and
    /// BuildEditData passes the value back unchanged as the layer count.
    /// </summary>
    private int _curveEdgeCondition;
    private string _curveEdgeConditionString;
    private string _mark;
    private ObservableCollection<EnvComment> _comments;
    private EnvComment _selectedComment;

    private ElementId _phaseCreatedId;
    private EnvPhase _phaseCreated;
    private List<EnvPhase> _phasesCreated;
    private ElementId _phaseDemolishedId;
    private EnvPhase _phaseDemolished;
    private List<EnvPhase> _phasesDemolished;

    private bool _isSucceed;
    #endregion

    #region Constructor
    public TypePropertiesViewModel(Document doc, TopoSolidSettings model)
    {
        _model = model;
        // Must be assigned before any of the Get methods below run, because they all query
        // _document through collectors or GetElement.
        Document = doc;
        var typeId = _model.GetTypeId2();
        var levelId = _model.GetLevelId();
        BaseElevation = _model.GetBaseElevation();
        MinPointElevation = _model.GetMinPointElevation();
        _curveEdgeCondition = _model.GetLayerCount();
        // A layer count of 0 from the settings is replaced by 2, so the edited data never carries
        // 0 back.
        if (CurveEdgeCondition == 0)
            _curveEdgeCondition = 2;
        var comment = _model.Comments;
        Mark = _model.Mark;
        var phaseCreatedId = _model.GetCreatedPhaseId();
        var phaseDemolishedId = _model.GetDemolishedPhaseId();
        IsSucceed = false;
        // Becomes null when the stored id does not resolve to an ElementType. In that case
        // GetTypes and GetComments return empty lists and the type selection falls back to the
        // placeholder.
        var similarTypes = doc.GetElement(typeId) as ElementType;
       
        //устанавливаем категории
        SelectedCategories = GetCategories();

        //устанавливаем типоразмеры
        var types = GetTypes(similarTypes).Where(x => x.Name.StartsWith(IniFileParser.ConnectorPrefix)).ToList();
        // The view groups the filtered types under a heading per FamilyName.
        Types = new ListCollectionView(types);
        Types.GroupDescriptions.Add(new PropertyGroupDescription(nameof(EnvType.FamilyName)));

        //устанавливаем уровни
        Levels = GetLevels();

        //устанавливаем фазы
        CreatedPhases = GetPhases();
        // Built from the created list, so CreatedPhases must already be set at this point. It
        // holds the same phases plus a trailing "None" entry with id 0.
        DemolishedPhases = GetPhases(_phasesCreated);

        // Comments must exist before GetComment runs, because GetComment searches this collection
        // and may append to it.
        Comments = GetComments(similarTypes);
        SelectedComment = GetComment(comment);

        SelectedCategoryItem = SelectedCategories.DefaultIfEmpty(new EnvElementCategory() { Id = ElementId.InvalidElementId, Name = string.Empty}).First();
        // The TypeItem setter calls UpdateOffset. LevelItem is still null at this point, so that
        // call returns early. The offset is first computed by the LevelItem assignment on the next
        // line.
        TypeItem = Types.SourceCollection.Cast<EnvType>().Where(x => x.Id.Value == typeId.Value).DefaultIfEmpty(new EnvType() { Id = ElementId.InvalidElementId, Name = string.Empty}).First();
        // A level that matches nothing gives a placeholder with InvalidElementId. Its setter then
        // stores 0 as the min point elevation, because the lookup does not yield a Level.
        LevelItem = Levels.Where(x => x.Id.Value == levelId.Value).DefaultIfEmpty(new EnvLevel() { Id = ElementId.InvalidElementId, Name = string.Empty}).First();
        PhaseCreatedItem = CreatedPhases
           .Where(x => x.Id.Value == phaseCreatedId.Value)
           .DefaultIfEmpty(new EnvPhase() { Id = ElementId.InvalidElementId, Name = string.Empty })
           .First();
        // The fallback is the "None" entry with id 0. GetPhases(List) always appends that entry,
        // so First has an element to return even when the stored demolished phase is not found.
        PhaseDemolishedItem = DemolishedPhases
            .Where(x => x.Id.Value == phaseDemolishedId.Value)
            .DefaultIfEmpty(_phasesDemolished.First(x => x.Id.Value == 0)).First();
    }
    #endregion

    #region Get&Set
    public string IconUri => $"pack://application:,,,/{Assembly.GetExecutingAssembly().GetName()};component/icon.ico";
    public bool IsSucceed
    {
        get => _isSucceed;
        set
        {
            _isSucceed = value;
            OnPropertyChanged(nameof(IsSucceed));
        }
    }
    /// <summary>
    /// Assigning null throws, because the setter reads Id. The id field is kept in step, and change
    /// is raised for both the item and PhaseDemolishedId.
    /// </summary>
    public EnvPhase PhaseDemolishedItem
    {
        get => _phaseDemolished;
        set
        {
            _phaseDemolished = value;
            _phaseDemolishedId = _phaseDemolished.Id;
            OnPropertyChanged(nameof(PhaseDemolishedItem));
            OnPropertyChanged(nameof(PhaseDemolishedId));
        }
    }
    public List<EnvPhase> DemolishedPhases
    {
        get => _phasesDemolished;
        set
        {
            _phasesDemolished = value;
            OnPropertyChanged(nameof(DemolishedPhases));
        }
    }
    /// <summary>
    /// Same pattern as PhaseDemolishedItem: null throws, and both PhaseCreatedItem and
    /// PhaseCreatedId are raised.
    /// </summary>
    public EnvPhase PhaseCreatedItem
    {
        get => _phaseCreated;
        set
        {
            _phaseCreated = value;
            _phaseCreatedId = _phaseCreated.Id;
            OnPropertyChanged(nameof(PhaseCreatedItem));
            OnPropertyChanged(nameof(PhaseCreatedId));
        }
    }
    public List<EnvPhase> CreatedPhases
    {
        get => _phasesCreated;
        set
        {
            _phasesCreated = value;
            OnPropertyChanged(nameof(CreatedPhases));
        }
    }
    public string Mark
    {
        get => _mark;
        set
        {
            _mark = value;
            OnPropertyChanged(nameof(Mark));
        }
    }
    /// <summary>
    /// Copies the chosen comment's text into _comment, which is what BuildEditData writes. A later
    /// SelectedCommentString assignment overwrites that text.
    /// </summary>
    public EnvComment SelectedComment
    {
        get => _selectedComment;
        set
        {
            _selectedComment = value;
            _comment = _selectedComment.Text;
            OnPropertyChanged(nameof(SelectedComment));
        }
    }
    public string SelectedCommentString
    {
        get => _comment;
        set
        {
            _comment = value;
            OnPropertyChanged(nameof(SelectedCommentString));
        }
    }
    public ObservableCollection<EnvComment> Comments
    {
        get => _comments;
        set
        {
            _comments = value;
            OnPropertyChanged(nameof(Comments));
        }
    }
    public int CurveEdgeCondition => _curveEdgeCondition;
    /// <summary>
    /// Also formats the value in the document's length units for display, so _document must be set
    /// before the first assignment.
    /// </summary>
    public double Offset
    {
        get => _offset;
        set
        {
            _offset = value;
            _offsetWithUnits = UnitFormatUtils.Format(_document.GetUnits(), SpecTypeId.Length, _offset, false);
            OnPropertyChanged(nameof(Offset));
            OnPropertyChanged(nameof(OffsetWithUnits));
        }
    }
    public string OffsetWithUnits => _offsetWithUnits;

    /// <summary>
    /// Pushes the new level's project elevation into the shared settings before recomputing the
    /// offset, so the recomputation runs after the settings change. A level id that is not a Level
    /// stores 0.
    /// </summary>
    public EnvLevel LevelItem
    {
        get => _level;
        set
        {
            _level = value;
            _levelId = _level.Id;

            OnPropertyChanged(nameof(LevelItem));
            OnPropertyChanged(nameof(LevelId));
            
            _model.SetMinPointElevation((Document.GetElement(LevelItem.Id) as Level)?.ProjectElevation ?? 0);
            UpdateOffset();
        }
    }
    public List<EnvLevel> Levels
    {
        get => _levels;
        set
        {
            _levels = value;
            OnPropertyChanged(nameof(Levels));
        }
    }
    /// <summary>
    /// Recomputes the offset through UpdateOffset whenever a type is chosen.
    /// </summary>
    public EnvType TypeItem
    {
        get => _type;
        set
        {
            _type = value;
            _typeId = _type.Id;
            
            OnPropertyChanged(nameof(TypeItem));
            OnPropertyChanged(nameof(TypeId));

            UpdateOffset();
        }
    }
    public ListCollectionView Types
    {
        get => _types;
        set
        {
            _types = value;
            OnPropertyChanged(nameof(Types));
        }
    }
    public EnvElementCategory SelectedCategoryItem
    {
        get => _selectedCategory;
        set
        {
            _selectedCategory = value;
            _selectedCategoryId = _selectedCategory.Id;
            OnPropertyChanged(nameof(SelectedCategoryItem));
        }
    }
    public List<EnvElementCategory> SelectedCategories
    {
        get => _categories;
        set
        {
            _categories = value;
            OnPropertyChanged(nameof(SelectedCategories));
        }
    }
    public Document Document
    {
        get => _document;
        set
        {
            _document = value;
            OnPropertyChanged(nameof(Document));
        }
    }
    public ElementId PhaseCreatedId => _phaseCreatedId;
    public ElementId PhaseDemolishedId => _phaseDemolishedId;
    public ElementId LevelId
    {
        get => _levelId;
        private set => _levelId = value;
    }
    public ElementId TypeId => _typeId;
    public string CurveEdgeConditionString => _curveEdgeConditionString;
    /// <summary>
    /// Plain storage without change notification. BuildEditData reads base elevation from _model,
    /// not from this property.
    /// </summary>
    public double BaseElevation
    {
        get => _baseElevation;
        set => _baseElevation = value;
    }
    public double MinPointElevation
    {
        get => _minPointElevation;
        set => _minPointElevation = value;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Returns the first entry in Comments whose text equals the given string. If none matches, it
    /// appends a new entry with that text, so the selected item is always a member of the list. For
    /// example, with Comments ["A","B"] and input "C", the list becomes ["A","B","C"] and "C" is
    /// returned.
    /// </summary>
    private EnvComment GetComment(string comment)
    {
        EnvComment result = null;
        var resultFindComment = false;
        if (Comments.Any())
        {
            var equalComments = Comments.Where(x => x.Text == comment).ToList();
            if (!CollectionHelper.IsNullOrEmpty(equalComments))
            {
                result = equalComments.First();
                resultFindComment = true;
            }
        }

        if (!resultFindComment)
        {
            var newComment = new EnvComment() { Text = comment };
            Comments.Add(newComment);
            result = newComment;
        }

        return result;
    }
    /// <summary>
    /// Does nothing until both a type and a level are selected. The offset is the settings'
    /// relative elevation for the selected level id.
    /// </summary>
    public void UpdateOffset()
    {
        if (TypeItem == null || LevelItem == null) return;

        Offset = _model.ComputeRelativeElevation(LevelItem.Id);
    }
    /// <summary>
    /// Creates a level at elevation 0 and returns its id. Revit requires an open transaction on the
    /// document for Level.Create.
    /// </summary>
    private ElementId CreateLevel(Document doc)
    {
        var z0 = Level.Create(doc, 0);
        return z0.Id;
    }
    /// <summary>
    /// Collects the instance comment of every non-type element whose type id is among the types
    /// similar to the given type. Empty comments are skipped, and duplicates are removed while
    /// keeping first-seen order. For example, "A","B","A" yields "A","B". A null type gives an
    /// empty collection.
    /// </summary>
    private ObservableCollection<EnvComment> GetComments(ElementType type)
    {
        var comments = new List<EnvComment>();
        if (type != null)
        {
            // The similar type ids are reduced to their numeric values so that Contains compares
            // numbers rather than ElementId objects.
            var typesList = type.GetSimilarTypes().Select(x => x.Value).ToList();
            var stuff = new FilteredElementCollector(_document);
            foreach (var element in stuff.WhereElementIsNotElementType().ToElements())
            {
                var elementType = element.GetTypeId();
                if (elementType != null && 
                    (elementType != ElementId.InvalidElementId && typesList.Contains(elementType.Value)))
                {
                    var comment = element.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.AsString()
                                  ?? string.Empty;
                    if (comment != string.Empty)
                    {
                        var newEnv = new EnvComment() { Text = comment };
                        comments.Add(newEnv);
                    }
                }
            }
        }
        // GroupBy keeps groups in the order their keys first appear, and First takes the earliest
        // element with each text.
        comments=comments.GroupBy(x => x.Text).Select(g => g.First()).ToList();
        return new ObservableCollection<EnvComment>(comments);
    }
    /// <summary>
    /// Makes one entry per similar type, carrying its name, id and family name. A 50 by 50 preview
    /// is attached only when Revit returns an image. Returns an empty list for a null type.
    /// </summary>
    private List<EnvType> GetTypes(ElementType type)
    {
        List<EnvType> result = new List<EnvType>();
        System.Drawing.Size size = new System.Drawing.Size(50, 50);
        if (type != null)
        {

            var typesList = type.GetSimilarTypes().ToList();
            foreach (var typeId in typesList)
            {
                var elementType = _document.GetElement(typeId) as ElementType;

                var newEnv = new EnvType();
                newEnv.Name = elementType.Name;
                newEnv.Id = elementType.Id;
                var image = elementType.GetPreviewImage(size);
                if (image != null)
                {
                    newEnv.Picture = ImageConverter.ImageConverterFromResource(image);
                }

                newEnv.FamilyName = elementType.FamilyName;

                result.Add(newEnv);
            }
        }
        return result;
    }
    private List<EnvLevel> GetLevels()
    {
        List<EnvLevel> result = new List<EnvLevel>();
        // Lists every Level in the document in collector order, without sorting.
        var listLevels = new FilteredElementCollector(_document).OfClass(typeof(Level)).ToList();

        foreach (var level in listLevels)
        {
            EnvLevel newEnv = new EnvLevel();
            
            newEnv.Name = level.Name;
            newEnv.Id = level.Id;
            
            result.Add(newEnv);
        }

        return result;
    }
    /// <summary>
    /// Lists every phase, ordered by its sequence number parameter. A phase without that parameter
    /// gets order index 0 and therefore sorts first.
    /// </summary>
    private List<EnvPhase> GetPhases()
    {
        List<EnvPhase> result = new List<EnvPhase>();
        var listPhases = new FilteredElementCollector(_document).OfClass(typeof(Phase)).ToList();

        foreach (var phase in listPhases)
        {
            EnvPhase newEnv = new EnvPhase();
            
            newEnv.Name = phase.Name;
            newEnv.Id = phase.Id;
            newEnv.OrderIndex = phase.get_Parameter(BuiltInParameter.PHASE_SEQUENCE_NUMBER)?.AsInteger()??0;

            result.Add(newEnv);
        }

        result = result.OrderBy(x => x.OrderIndex).ToList() ;
        return result;
    }
    /// <summary>
    /// Copies each created phase into a new object, so the two lists share no instances. The "None"
    /// entry's OrderIndex is Count+1 after sorting. With three phases it gets 4, so it always ranks
    /// later than any created phase.
    /// </summary>
    private List<EnvPhase> GetPhases(List<EnvPhase> phasesCreated)
    {
        var result = new List<EnvPhase>();
        foreach (var phase in phasesCreated)
        {
            var newEnv = new EnvPhase();

            newEnv.Name = phase.Name;
            newEnv.Id = phase.Id;
            newEnv.OrderIndex = phase.OrderIndex;

            result.Add(newEnv);
        }

        result = result.OrderBy(x => x.OrderIndex).ToList();
        result.Add(new EnvPhase() { Name = Localization.GetTheLocalizedString("Word.None"), Id = new ElementId(0L), OrderIndex = result.Count+1});

        return result;
    }

    /// <summary>
    /// Вызывает событие изменения полей.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    /// <summary>
    /// Returns false when the demolished phase's order index is below the created phase's index,
    /// and repairs the pair. If isCreatedRepair is true, the created phase is moved to the
    /// demolished one's id. Otherwise the demolished phase is moved to the created one's id. For
    /// example, created index 3 and demolished index 2 give false, and both end up on the same
    /// phase. Equal indexes pass.
    /// </summary>
    public bool ValidatePhaseOrder(bool isCreatedRepair)
    {
        bool result = true;
        var orderCreated = PhaseCreatedItem.OrderIndex;
        if (PhaseDemolishedItem.OrderIndex < orderCreated)
        {
            result = false;
            if (isCreatedRepair)
            {
                PhaseCreatedItem = CreatedPhases.Where(Filter)
                    .DefaultIfEmpty(new EnvPhase()
                    {
                        Id = ElementId.InvalidElementId, Name = string.Empty
                    }).First();
            }
            else
            {
                PhaseDemolishedItem = DemolishedPhases.Where(Filters2)
                    .DefaultIfEmpty(new EnvPhase()
                    {
                        Id = ElementId.InvalidElementId, Name = string.Empty
                    }).First();
            }
        }

        return result;
    }
    /// <summary>
    /// TypeItem and LevelItem must be non-null here. The comment comes from _comment, so free text
    /// typed into SelectedCommentString wins over the selected list entry.
    /// </summary>
    public TopoSolidSettings BuildEditData()
    {
        TopoSolidSettings result = new TopoSolidSettings(Document);
        //обязательные параметры
        result.SetTypeId(TypeItem.Id);
        result.SetLevelId(LevelItem.Id);
        result.SetLayerCount(_curveEdgeCondition);
        result.Comments = _comment;
        result.Mark = Mark;
        result.SetCreatedPhaseId(_phaseCreatedId);
        result.SetDemolishedPhaseId(_phaseDemolishedId);
        result.SetBaseElevation(_model.GetBaseElevation());
        result.SetKind(_model.GetKind());

        return result;
    }

    /// <summary>
    /// Used by ValidatePhaseOrder to find, in the created list, the phase whose id equals the
    /// current demolished id.
    /// </summary>
    private bool Filter(EnvPhase x)
    {
        return x.Id.Value == _phaseDemolishedId.Value;
    }
    /// <summary>
    /// Used by ValidatePhaseOrder to find, in the demolished list, the phase whose id equals the
    /// current created id.
    /// </summary>
    private bool Filters2(EnvPhase x)
    {
        return x.Id.Value == _phaseCreatedId.Value;
    }
    #endregion
}
