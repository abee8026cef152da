/*
 * Wraps one Revit parameter as a bindable data-grid row that holds its identity, data type,
 * display field kind and editable value, and raises PropertyChanged whenever a property changes.
 * Each constructor builds the row from a different source: a type's Parameter, a FamilyParameter,
 * a ParameterElement, the built-in type name or mark, or a parameter still to be created. Each
 * constructor picks a DataGridFieldType from the parameter's spec. Edits through the value setters
 * raise the shared WasModified flag and save the prior value once. GetParameterWithValue clears
 * that flag and pairs the matching parameter on a given symbol with the value for its field type.
 */
namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;

using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;

using _OldConnectorClasses;

using static PlantingFamilyManager.Common.Constants;



/// <summary>
/// One row of the parameter grid. The field type chosen at construction decides which of Value,
/// DoubleValue, СomboBoxText, MaterialValue or ImageValue carries the editable value.
/// </summary>
public class EnvPlantingParameter : INotifyPropertyChanged
{
    private bool isEnabledInUI = false;
    private bool readOnlyParameter = false;
    private ElementId iD;
    private string name;
    private string value;
    private double doubleValue;
    /// <summary>
    /// One-shot flag: while it is true, the next DoubleValue set stores the number without marking
    /// the row modified and then clears the flag. The first constructor raises it so that loading
    /// the initial number does not count as an edit.
    /// </summary>
    private bool isDoubleSetterFromUI = false;
    private ForgeTypeId parameterGroup;
    private string parameterGroupName;
    private string dummyStringForThirdColumn;
    private Common.DataGridFieldType fieldType;
    private bool editableCombobox = false;
    private List<string> comboValues;
    private string selectedComboValue;
    private string сomboBoxText;
    private EnvUIMaterial materialValue;
    private EnvAssociatedImage imageValue;
    private InternalUnitType parameterUnitType;

    /// <summary>
    /// Builds a row from a parameter on a family type. value is the current value, already read: a
    /// string goes straight into the backing field and a double goes through DoubleValue with the
    /// load flag set, so neither counts as an edit. Any other type leaves both empty. When
    /// allTypesCache is given, combo-box filling reuses types fetched earlier instead of querying
    /// the document.
    /// </summary>
    public EnvPlantingParameter(FamilySymbol symbolItem, Parameter parameter, object value, Dictionary<ElementId, ElementType> allTypesCache = null)
    {
        this.Doc = symbolItem.Document;
        this.IsEnabledInUI = false;
        this.Id = parameter.Id;
        this.Name = parameter.Definition.Name;
        this.ParameterOldConnectorUnitType = new clOldConnector(this.Doc).GetInternalUnitType(definition: parameter.Definition);
        this.ParameterDataType = parameter.Definition.GetDataType();
        this.ReadOnlyParameter = parameter.IsReadOnly;
        this.FieldType = Common.DataGridFieldType.TextBox;

        // Length parameters are flagged by name: a match with the first entry of
        // ProjectParameterNames sets IsSymbolSize, and a match with the second sets IsScaleFactor.
        if (this.ParameterDataType.NameEquals(specTypeId: SpecTypeId.Length))
        {
            if (string.Equals(a: this.Name, b: ProjectParameterNames[0]))
            {
                this.IsSymbolSize = true;
            }
            else if (string.Equals(a: this.Name, b: ProjectParameterNames[1]))
            {
                this.IsScaleFactor = true;
            }
        }

        switch (value)
        {
            case string _value:
                this.value = _value;
                break;
            case double _value:
                this.isDoubleSetterFromUI = true;
                this.DoubleValue = _value;
                break;
        }

        // BuiltInParameter must be set before the text branch below. That branch tests it for type
        // mark and type name, and GetComboboxValues uses it to read the values of sibling types.
        if (parameter.Definition is InternalDefinition internalDefinition) { this.BuiltInParameter = internalDefinition.BuiltInParameter; }

        if (this.ParameterDataType.NameEquals(specTypeId: SpecTypeId.Reference.Material))
        {
            this.FieldType = Common.DataGridFieldType.Material;
            // The material row takes the string passed in as the material's display name and pairs
            // it with the element id the parameter stores.
            this.materialValue = new EnvUIMaterial { Id = parameter.AsElementId(), Name = this.Value };
        }
        else if (this.ParameterDataType.NameEquals(specTypeId: SpecTypeId.Reference.Image))
        {
            // Image parameters get the Image field type only when they are shared; a non-shared
            // image parameter stays a TextBox with no image object.
            if (parameter.IsShared)
            {
                this.SharedGuid = parameter.GUID;
                this.IsShared = true;
                this.FieldType = Common.DataGridFieldType.Image;
                bool _isDefaultCase = false;

                // The image wrapper is built from the stored ImageType only when the id is valid
                // and resolves to an ImageType. In every other case an empty EnvAssociatedImage is
                // used, so a shared image row never ends up with a null ImageValue here.
                if (parameter.AsElementId() != null)
                {
                    if (!parameter.AsElementId().Equals(ElementId.InvalidElementId))
                    {
                        if (this.Doc.GetElement(id: parameter.AsElementId()) is ImageType _imageType)
                        {
                            _isDefaultCase = true;
                            this.imageValue = new EnvAssociatedImage(imageType: _imageType);
                        }
                    }
                }

                if (!_isDefaultCase) { this.imageValue = new EnvAssociatedImage(); }
            }
        }
        else if (this.ParameterDataType.NameEquals(specTypeId: SpecTypeId.String.Text))
        {
            // Text parameters split three ways: the type mark gets TypeMark, the type name gets
            // TypeName and is forced editable, and any other text parameter becomes an editable
            // combo box filled from sibling types.
            if (!this.BuiltInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_MARK))
            {
                if (this.BuiltInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_NAME))
                {
                    this.FieldType = Common.DataGridFieldType.TypeName;
                    this.IsTypeName = true;
                    this.ReadOnlyParameter = false;
                }
                else
                {
                    this.ComboValues = new List<string>();
                    this.FieldType = Common.DataGridFieldType.ComboBox;
                    // Must run after the value switch above, because the combo text is chosen by
                    // matching that loaded value.
                    this.GetComboboxValues(symbolItem: symbolItem, allTypesCache: allTypesCache);
                    this.EditableCombobox = true;
                }
            }
            else
            {
                this.FieldType = Common.DataGridFieldType.TypeMark;
            }
        }
        else if (UnitUtils.IsMeasurableSpec(spec: this.ParameterDataType))
        {
            this.FieldType = Common.DataGridFieldType.Measurable;
        }

        this.ParameterGroup = parameter.Definition.GetGroupTypeId();
        this.ParameterGroupName = LabelUtils.GetLabelForGroup(groupTypeId: this.ParameterGroup);
    }

    /// <summary>
    /// Builds a row from a family-editor parameter. Unlike the type-parameter constructor, it sets
    /// no shared or project flag and always uses the Image field for image specs. It also turns
    /// every text parameter except the type mark into a combo box, and leaves the type mark as a
    /// TextBox. Combo lists stay empty because no sibling types are read.
    /// </summary>
    public EnvPlantingParameter(Document doc, FamilyParameter parameter)
    {
        this.Doc = doc;
        clOldConnector _oldConnector = new clOldConnector(doc: doc);
        this.Id = parameter.Id;
        this.Name = parameter.Definition.Name;
        this.ParameterOldConnectorUnitType = _oldConnector.GetInternalUnitType(definition: parameter.Definition);
        this.ParameterDataType = parameter.Definition.GetDataType();
        this.ReadOnlyParameter = parameter.IsReadOnly;
        this.FieldType = Common.DataGridFieldType.TextBox;

        if (parameter.Definition is InternalDefinition internalDefinition) { this.BuiltInParameter = internalDefinition.BuiltInParameter; }

        if (this.ParameterDataType.NameEquals(specTypeId: SpecTypeId.Reference.Material)) { this.FieldType = Common.DataGridFieldType.Material; }
        else if (this.ParameterDataType.NameEquals(specTypeId: SpecTypeId.Reference.Image))
        {
            this.imageValue = new EnvAssociatedImage();
            this.FieldType = Common.DataGridFieldType.Image;
        }
        else if (this.ParameterDataType.NameEquals(specTypeId: SpecTypeId.String.Text))
        {
            if (!this.BuiltInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_MARK))
            {
                this.ComboValues = new List<string>();
                this.FieldType = Common.DataGridFieldType.ComboBox;
                this.EditableCombobox = true;
            }
        }
        else if (UnitUtils.IsMeasurableSpec(spec: this.ParameterDataType)) { this.FieldType = Common.DataGridFieldType.Measurable; }

        this.ParameterGroup = parameter.Definition.GetGroupTypeId();
        this.ParameterGroupName = LabelUtils.GetLabelForGroup(groupTypeId: this.ParameterGroup);
    }

    /// <summary>
    /// Builds a row from a parameter definition element. Image specs get the Image field only for
    /// shared parameter elements, ReadOnlyParameter is left false, and no value is loaded. The type
    /// test at the end marks shared elements with their GUID and every other element as a project
    /// parameter.
    /// </summary>
    public EnvPlantingParameter(Document doc, ParameterElement parameter)
    {
        this.Doc = doc;
        this.Id = parameter.Id;
        this.Name = parameter.Name;
        clOldConnector _oldConnector = new clOldConnector(doc: doc);
        this.ParameterOldConnectorUnitType = _oldConnector.GetInternalUnitType(definition: parameter.GetDefinition());
        this.ParameterDataType = parameter.GetDefinition().GetDataType();
        this.FieldType = Common.DataGridFieldType.TextBox;

        if (this.ParameterDataType.NameEquals(specTypeId: SpecTypeId.Reference.Material)) { this.FieldType = Common.DataGridFieldType.Material; }
        else if (this.ParameterDataType.NameEquals(specTypeId: SpecTypeId.Reference.Image))
        {
            if (parameter is SharedParameterElement)
            {
                this.imageValue = new EnvAssociatedImage();
                this.FieldType = Common.DataGridFieldType.Image;
            }
        }
        else if (this.ParameterDataType.NameEquals(specTypeId: SpecTypeId.String.Text))
        {
            if (!this.BuiltInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_MARK))
            {
                if (this.BuiltInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_NAME))
                {
                    this.FieldType = Common.DataGridFieldType.TypeName;
                    this.IsTypeName = true;
                }
                else
                {
                    this.ComboValues = new List<string>();
                    this.FieldType = Common.DataGridFieldType.ComboBox;
                    this.EditableCombobox = true;
                }
            }
            else
            {
                this.FieldType = Common.DataGridFieldType.TypeMark;
            }
        }
        else if (UnitUtils.IsMeasurableSpec(spec: this.ParameterDataType)) { this.FieldType = Common.DataGridFieldType.Measurable; }

        this.ParameterGroup = parameter.GetDefinition().GetGroupTypeId();
        this.ParameterGroupName = LabelUtils.GetLabelForGroup(groupTypeId: this.ParameterGroup);

        switch (parameter)
        {
            case SharedParameterElement _sharedParameter:
                this.IsShared = true;
                this.SharedGuid = _sharedParameter.GuidValue;
                break;
            default:
                this.IsProject = true;
                break;
        }
    }

    /// <summary>
    /// Builds a row for the built-in type name, or for the type mark when isTypeName is false and
    /// isTypeMark is true; the label and id come from the built-in parameter and parameterName is
    /// ignored. If both flags are false, only parameterName and IsNoneParameter are set, with no
    /// id, data type or group.
    /// </summary>
    public EnvPlantingParameter(Document doc, string parameterName, bool isTypeName, bool isTypeMark = false)
    {
        this.Doc = doc;
        this.IsTypeName = isTypeName;

        if (isTypeName)
        {
            this.BuiltInParameter = BuiltInParameter.ALL_MODEL_TYPE_NAME;
            this.Id = new ElementId(BuiltInParameter.ALL_MODEL_TYPE_NAME);
            this.Name = LabelUtils.GetLabelFor(builtInParameter: this.BuiltInParameter);
            this.FieldType = Common.DataGridFieldType.TypeName;
            this.ReadOnlyParameter = false;
            this.ParameterDataType = SpecTypeId.String.Text;
        }
        else if (isTypeMark)
        {
            this.BuiltInParameter = BuiltInParameter.ALL_MODEL_TYPE_MARK;
            this.Id = new ElementId(BuiltInParameter.ALL_MODEL_TYPE_MARK);
            this.Name = LabelUtils.GetLabelFor(builtInParameter: this.BuiltInParameter);
            this.FieldType = Common.DataGridFieldType.TypeMark;
            this.ReadOnlyParameter = false;
            this.ParameterDataType = SpecTypeId.String.Text;
        }
        else
        {
            this.IsNoneParameter = true;
            this.Name = parameterName;
        }
    }

    /// <summary>
    /// Builds a row for a parameter that does not exist yet and marks it IsTempForCreation. Image
    /// mode prepares a new shared image parameter in the Graphics group with a freshly generated
    /// GUID. SymbolSize mode prepares an editable length in Geometry, and ScaleFactor mode a
    /// read-only length with an empty group id. Any other mode sets only the name and the creation
    /// flag.
    /// </summary>
    public EnvPlantingParameter(Document doc, string parameterName, TempParameterMode tempParameterMode)
    {
        this.IsTempForCreation = true;
        this.Doc = doc;
        this.Name = parameterName;

        if (tempParameterMode.Equals(TempParameterMode.Image))
        {
            this.imageValue = new EnvAssociatedImage();
            this.SharedGuid = Guid.NewGuid();
            this.IsShared = true;
            this.FieldType = Common.DataGridFieldType.Image;
            this.ParameterDataType = SpecTypeId.Reference.Image;
            this.ParameterGroup = GroupTypeId.Graphics;
            this.ParameterGroupName = LabelUtils.GetLabelForGroup(groupTypeId: this.ParameterGroup);
        }
        else if (tempParameterMode.Equals(TempParameterMode.SymbolSize))
        {
            this.IsSymbolSize = true;
            this.FieldType = Common.DataGridFieldType.Measurable;
            this.ParameterOldConnectorUnitType = InternalUnitType.UT_Undefined;
            this.ParameterDataType = SpecTypeId.Length;
            this.ParameterGroup = GroupTypeId.Geometry;
            this.ParameterGroupName = LabelUtils.GetLabelForGroup(groupTypeId: this.ParameterGroup);
        }
        else if (tempParameterMode.Equals(TempParameterMode.ScaleFactor))
        {
            this.IsScaleFactor = true;
            this.ReadOnlyParameter = true;
            this.FieldType = Common.DataGridFieldType.Measurable;
            this.ParameterOldConnectorUnitType = InternalUnitType.UT_Undefined;
            this.ParameterDataType = SpecTypeId.Length;

            this.ParameterGroup = new ForgeTypeId(arg: string.Empty);

            this.ParameterGroupName = LabelUtils.GetLabelForGroup(groupTypeId: this.ParameterGroup);
        }
    }

    /// <summary>
    /// Used by Clone, which fills the members through an object initializer.
    /// </summary>
    public EnvPlantingParameter() { }

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Each setter stores the value and then raises PropertyChanged with its own name, so bound
    /// grid cells refresh.
    /// </summary>
    public bool IsEnabledInUI { get { return this.isEnabledInUI; } set { this.isEnabledInUI = value; this.OnPropertyChanged(propertyName: "IsEnabledInUI"); } }
    public bool ReadOnlyParameter { get { return this.readOnlyParameter; } set { this.readOnlyParameter = value; this.OnPropertyChanged(propertyName: "ReadOnlyParameter"); } }
    public ElementId Id { get { return this.iD; } set { this.iD = value; this.OnPropertyChanged(propertyName: "Id"); } }
    public string Name { get { return this.name; } set { this.name = value; this.OnPropertyChanged(propertyName: "Name"); } }

    /// <summary>
    /// The previous text is saved in OldValue only while the row is not yet modified, so OldValue
    /// holds the value from before the first edit since the last reset. Example: Value goes "A" to
    /// "B" to "C", and OldValue stays "A" until GetParameterWithValue clears WasModified. Because
    /// WasModified is shared with the other value setters, a first edit of another kind made later
    /// saves no old value.
    /// </summary>
    public string Value
    {
        get { return this.value; }
        set
        {
            if (!this.WasModified)
            {
                this.OldValue = this.value;
            }

            this.value = value;
            this.WasModified = true;
            this.OnPropertyChanged(propertyName: "Value");
        }
    }

    /// <summary>
    /// Tracked like Value, with the old number saved in OldDoubleValue. A set made while
    /// isDoubleSetterFromUI is true only stores the number and clears the flag, leaving WasModified
    /// and OldDoubleValue untouched.
    /// </summary>
    public double DoubleValue
    {
        get { return this.doubleValue; }
        set
        {
            if (!this.isDoubleSetterFromUI) //Отсекается на уровне UI
            {
                if (!WasModified)
                {
                    this.OldDoubleValue = this.doubleValue;
                }

                this.WasModified = true;
            }
            else { this.isDoubleSetterFromUI = false; }

            this.doubleValue = value;
            this.OnPropertyChanged(propertyName: "DoubleValue");
        }
    }

    public ForgeTypeId ParameterGroup { get { return this.parameterGroup; } set { this.parameterGroup = value; this.OnPropertyChanged(propertyName: "ParameterGroup"); } }
    public string ParameterGroupName { get { return this.parameterGroupName; } set { this.parameterGroupName = value; this.OnPropertyChanged(propertyName: "ParameterGroupName"); } }
    public string DummyStringForThirdColumn { get { return this.dummyStringForThirdColumn; } }
    public Common.DataGridFieldType FieldType { get { return this.fieldType; } set { this.fieldType = value; this.OnPropertyChanged(propertyName: "FieldType"); } }
    public bool EditableCombobox { get { return this.editableCombobox; } set { this.editableCombobox = value; this.OnPropertyChanged(propertyName: "EditableCombobox"); } }
    public List<string> ComboValues { get { return this.comboValues; } set { this.comboValues = value; this.OnPropertyChanged(propertyName: "ComboValues"); } }
    public string SelectedComboValue { get { return this.selectedComboValue; } set { this.selectedComboValue = value; this.OnPropertyChanged(propertyName: "SelectedComboValue"); } }

    /// <summary>
    /// Text typed or picked in the combo box, tracked like Value with the earlier text saved in
    /// OldComboBoxText. SetValuesToCombobox writes the backing field directly, so the initial fill
    /// is not counted as an edit.
    /// </summary>
    public string СomboBoxText
    {
        get { return this.сomboBoxText; }
        set
        {
            if (!this.WasModified)
            {
                this.OldComboBoxText = this.сomboBoxText;
            }

            this.сomboBoxText = value;
            this.WasModified = true;
            this.OnPropertyChanged(propertyName: "СomboBoxText");
        }
    }

    /// <summary>
    /// Tracked like Value, with the previous material saved in OldMaterialValue.
    /// </summary>
    public EnvUIMaterial MaterialValue
    {
        get { return this.materialValue; }
        set
        {
            if (!this.WasModified)
            {
                this.OldMaterialValue = this.materialValue;
            }

            this.materialValue = value;
            this.WasModified = true;
            this.OnPropertyChanged(propertyName: "MaterialValue");
        }
    }

    /// <summary>
    /// Tracked like Value, with the previous image saved in OldImageValue.
    /// </summary>
    public EnvAssociatedImage ImageValue
    {
        get { return this.imageValue; }
        set
        {
            if (!this.WasModified)
            {
                this.OldImageValue = this.imageValue;
            }

            this.imageValue = value;
            this.WasModified = true;
            this.OnPropertyChanged(propertyName: "ImageValue");
        }
    }

    public InternalUnitType ParameterOldConnectorUnitType { get { return this.parameterUnitType; } set { this.parameterUnitType = value; this.OnPropertyChanged(propertyName: "ParameterUnitType"); } }
    /// <summary>
    /// Every value setter raises it, except a load-time DoubleValue set. In this class it is
    /// cleared only by GetParameterWithValue, and Clone copies it.
    /// </summary>
    public bool WasModified { get; set; } = false;
    public string OldValue { get; set; }
    public ForgeTypeId ParameterDataType { get; set; }
    public BuiltInParameter BuiltInParameter { get; set; }

    /// <summary>
    /// Fills ComboValues with the distinct non-empty values this parameter has across the symbol's
    /// similar types. Each type comes from allTypesCache when present, otherwise from the document.
    /// A parameter whose BuiltInParameter is INVALID is found by matching Id, and a built-in one
    /// through get_Parameter. Example: values "Oak", "", "Pine", "Oak" give ["Oak", "Pine"], since
    /// empty strings are skipped and GroupBy keeps the order of first occurrence.
    /// </summary>
    private void GetComboboxValues(FamilySymbol symbolItem, Dictionary<ElementId, ElementType> allTypesCache)
    {
        this.ComboValues = new List<string>();
        List<ElementId> _similarTypesIds = symbolItem.GetSimilarTypes().ToList();

        List<ElementType> _similarElementTypes = new List<ElementType>(capacity: _similarTypesIds.Count);

        foreach (ElementId _id in _similarTypesIds)
        {
            if (allTypesCache != null && allTypesCache.TryGetValue(key: _id, value: out ElementType cachedType))
            {
                _similarElementTypes.Add(item: cachedType);
            }
            else
            {
                _similarElementTypes.Add(item: symbolItem.Document.GetElement(id: _id) as ElementType);
            }
        }

        foreach (ElementType _item in _similarElementTypes)
        {
            string _parameterValue = string.Empty;

            if (this.BuiltInParameter.Equals(BuiltInParameter.INVALID))
            {
                _parameterValue = _item
                    .Parameters
                    .Cast<Parameter>()
                    .Where(predicate: _x => _x.Id.Equals(this.Id))
                    ?.FirstOrDefault()
                    ?.AsString() ?? string.Empty;
            }
            else
            {
                _parameterValue = _item.get_Parameter(builtInParameter: this.BuiltInParameter)?.AsString() ?? string.Empty;
            }

            if (_parameterValue != string.Empty)
            {
                this.ComboValues.Add(item: _parameterValue);
            }
        }

        this.ComboValues =
            this.ComboValues
                .GroupBy(keySelector: _x => _x)
                .Select(selector: _value => _value.Key)
                .ToList();

        this.SetValuesToCombobox();
    }

    /// <summary>
    /// Uses the current value as the combo text when the list already holds it. Otherwise it
    /// appends the value to the list and uses it as the text, so the current value is always
    /// selectable. Example: list ["Oak", "Pine"] with value "Elm" becomes ["Oak", "Pine", "Elm"]
    /// with text "Elm". The text field is written directly, so the row is not marked modified.
    /// </summary>
    private void SetValuesToCombobox()
    {
        bool _setDone = false;

        if (this.ComboValues.Any())
        {
            List<string> _checkList =
            this.ComboValues
                .Where(predicate: _x => _x.Equals(value: this.value))
                .ToList();

            if (_checkList.Any())
            {
                this.сomboBoxText = _checkList.First();
                _setDone = true;
            }
        }

        if (!_setDone)
        {
            this.ComboValues.Add(item: this.value);
            this.сomboBoxText = this.value;
        }
    }

    /// <summary>
    /// Finds this row's parameter on the given symbol and pairs it with the value to write. It
    /// matches by Id first and then by case-insensitive name, so a row whose id differs on this
    /// symbol can still be found. The value depends on the field type: combo text, Value, material
    /// id, DoubleValue, or the image type id returned by ParametersBL.SetAssociateImageParameter.
    /// WasModified is cleared first, so it is reset even when nothing is found.
    /// </summary>
    public (Parameter Parameter, object Value) GetParameterWithValue(ElementId symbolId)
    {
        Parameter _parameter = null;
        (Parameter Parameter, object Value) _defaultresult = new(null, null);

        try
        {
            this.WasModified = false;
            FamilySymbol _symbol = this.Doc.GetElement(id: symbolId) as FamilySymbol;

            _parameter = _symbol.Parameters
                .Cast<Parameter>()
                .Where(predicate: _x => _x.Id.Equals(this.Id))
                .FirstOrDefault();

            if (_parameter == null)
            {
                _parameter = _symbol.Parameters
                        .Cast<Parameter>()
                        .Where(predicate: _x => string.Equals(a: _x.Definition.Name.ToLower(), b: this.Name.ToLower()))
                        .FirstOrDefault();
            }

            if (_parameter != null)
            {
                if (this.FieldType == Common.DataGridFieldType.ComboBox)
                {
                    return new(_parameter, this.СomboBoxText);
                }
                else if (this.FieldType == Common.DataGridFieldType.TypeName
                    || this.FieldType == Common.DataGridFieldType.TextBox
                    || this.FieldType == Common.DataGridFieldType.TypeMark) { return new(_parameter, this.Value); }
                else if (this.FieldType == Common.DataGridFieldType.Material) { return new(_parameter, this.MaterialValue.Id); }
                else if (this.FieldType == Common.DataGridFieldType.Image)
                {
                    ElementId imageTypeId = ParametersBL.SetAssociateImageParameter(doc: this.Doc, envPlantingParameter: this);
                    return new(_parameter, imageTypeId);
                }
                else if (this.FieldType == Common.DataGridFieldType.Measurable) { return new(_parameter, this.DoubleValue); }
            }
        }
        catch (Exception)
        {
        }

        // Returned for any caught exception, such as a symbol id that does not resolve to a
        // FamilySymbol or a null material. It is also returned when no parameter matches by id or
        // name, or when the field type has no branch above.
        return _defaultresult;
    }

    /// <summary>
    /// Returns the edited value for the field type without touching the document or the change
    /// flag. Unlike GetParameterWithValue it returns null for a missing material. Any field type
    /// not listed, Image included, returns the image type id.
    /// </summary>
    public object GetValue()
    {
        if (this.FieldType == Common.DataGridFieldType.ComboBox) { return this.СomboBoxText; }
        else if (this.FieldType == Common.DataGridFieldType.TextBox 
            || this.FieldType == Common.DataGridFieldType.TypeName
            || this.FieldType == Common.DataGridFieldType.TypeMark) { return this.Value; }
        else if (this.FieldType == Common.DataGridFieldType.Material) { return this.MaterialValue?.Id; }
        else if (this.FieldType == Common.DataGridFieldType.Measurable) { return this.DoubleValue; }
        else { return this.ImageValue.ImageTypeId; }
    }

    public void UpdateComboValues(ElementId symbolId)
    {
        if (this.FieldType == Common.DataGridFieldType.ComboBox)
        {
            Element element = this.Doc.GetElement(id: symbolId);
        }
    }

    /// <summary>
    /// Copies the row into a new instance. Backing fields for the tracked values are assigned
    /// directly, so the copy's setters record no old values, and WasModified and the Old* values
    /// carry over unchanged. Current and old material and image objects are cloned, while
    /// ComboValues, Doc and the ids are the same references.
    /// </summary>
    public EnvPlantingParameter Clone()
    {
        EnvPlantingParameter newInstance = new EnvPlantingParameter
        {
            BuiltInParameter = this.BuiltInParameter,
            ComboValues = this.ComboValues,
            Doc = this.Doc,
            doubleValue = this.DoubleValue,
            dummyStringForThirdColumn = this.DummyStringForThirdColumn,
            EditableCombobox = this.EditableCombobox,
            FieldType = this.FieldType,
            Id = this.Id,
            IsEnabledInUI = this.IsEnabledInUI,
            IsProject = this.IsProject,
            IsShared = this.IsShared,
            IsTypeName = this.IsTypeName,
            IsNoneParameter = this.IsNoneParameter,
            IsScaleFactor = this.IsScaleFactor,
            IsSymbolSize = this.IsSymbolSize,
            materialValue = this.MaterialValue?.Clone(),
            imageValue = this.ImageValue?.Clone(),
            Name = this.Name,
            OldComboBoxText = this.OldComboBoxText,
            OldMaterialValue = this.OldMaterialValue?.Clone(),
            OldImageValue = this.OldImageValue?.Clone(),
            OldValue = this.OldValue,
            ParameterDataType = this.ParameterDataType,
            ParameterGroup = this.ParameterGroup,
            ParameterGroupName = this.ParameterGroupName,
            ReadOnlyParameter = this.ReadOnlyParameter,
            SelectedComboValue = this.SelectedComboValue,
            SharedGuid = this.SharedGuid,
            сomboBoxText = this.СomboBoxText,
            WasModified = this.WasModified,
            value = this.Value,
        };

        return newInstance;
    }

    private void OnPropertyChanged(string propertyName)
    {
        // Does nothing when no handler is subscribed.
        PropertyChanged?.Invoke(sender: this, e: new PropertyChangedEventArgs(propertyName: propertyName));
    }

    public Document Doc { get; set; }
    public EnvUIMaterial OldMaterialValue { get; set; }
    public EnvAssociatedImage OldImageValue { get; set; }
    public string OldComboBoxText { get; set; }
    public double OldDoubleValue { get; set; }
    /// <summary>
    /// IsShared together with SharedGuid identifies shared parameters. IsProject is set by the
    /// ParameterElement constructor, and only for non-shared elements.
    /// </summary>
    public bool IsShared { get; set; } = false;
    public bool IsProject { get; set; } = false;
    public bool IsTypeName { get; set; } = false;
    /// <summary>
    /// Stays Guid.Empty unless the parameter is shared or a new image parameter is being prepared.
    /// </summary>
    public Guid SharedGuid { get; set; } = Guid.Empty;
    public bool IsTempForCreation { get; set; } = false;
    public bool IsSymbolSize { get; set; } = false;
    public bool IsScaleFactor { get; set; } = false;
    public bool IsNoneParameter { get; set; } = false;
}
