/*
 * Wraps one Revit parameter as an editable data-grid row that supports data binding, and picks the
 * row's editor kind (FieldType) from the parameter's data type and built-in id. Each constructor
 * starts from a different source: a type's Parameter with its read value, a FamilyParameter, a
 * ParameterElement, a built-in Type Name or Type Mark, or a parameter still to be created. Most
 * bound setters raise PropertyChanged. The value setters also share one wasModified flag, so the
 * value from before the first edit is kept in the matching Old... field. GetValue and
 * GetParameterWithValue read back the value that fits FieldType, and Clone copies the row field by
 * field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;

using DataGridFieldType = ImportList.Common.DataGridFieldType; // the grid field types, which 024 holds
using TempParameterMode = ImportList.UI.Views.DataBaseView.ViewEntities.TempParameterMode; // which 024 holds
namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities
{
    /// <summary>
    /// Each instance is one grid row. The constructor used decides which Is... flags and which
    /// FieldType apply, and every setter that calls OnPropertyChanged refreshes the bound view on
    /// each assignment.
    /// </summary>
    [SuppressMessage("ReSharper", "CheckNamespace")]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class EnvPlantingParameter : INotifyPropertyChanged
    {
        private ElementId id;
        private string name;
        private string value;
        private double doubleValue;
        /// <summary>
        /// The old... fields hold a value from just before the first edit since wasModified was
        /// last cleared. Only the first tracked setter that runs while wasModified is false fills
        /// its own old field.
        /// </summary>
        private double oldDoubleValue;
        private string oldValue;
        private BuiltInParameter builtInParameter;
        private BuiltInParameterGroup parameterGroup;
        private string parameterGroupName;
        private InternalUnitType parameterOldConnectorUnitType;
        private ForgeTypeId parameterDataType;
        private string dummyStringForThirdColumn;
        private DataGridFieldType fieldType;
        private List<string> comboValues;
        private string selectedComboValue;
        private string сomboBoxText;
        private string oldComboBoxText;
        private EnvUIMaterial materialValue;
        private EnvUIMaterial oldMaterialValue;
        private EnvAssociatedImage imageValue;
        private EnvAssociatedImage oldImageValue;
        /// <summary>
        /// Both are set to true only by the FamilySymbol constructor, and only for a measurable
        /// parameter that is not read-only.
        /// </summary>
        private bool canModifyMeasurable;
        private bool isMeasurableEditable;
        /// <summary>
        /// Lets the constructor's first DoubleValue assignment go through without counting as an
        /// edit or filling oldDoubleValue.
        /// </summary>
        private bool isInitialDoubleValue;
        /// <summary>
        /// Shared by the Value, DoubleValue, СomboBoxText, MaterialValue and ImageValue setters.
        /// After any one of them sets it, the others stop capturing old values until WasModified is
        /// set back to false, as GetParameterWithValue does.
        /// </summary>
        private bool wasModified;
        private bool readOnlyParameter;
        private bool enabled;
        private bool editableCombobox;
        private bool isShared;
        private bool isProject;
        private bool isTypeName;
        private bool isNoneParameter;
        private bool isTempForCreation;
        private bool isSymbolSize;
        private bool isScaleFactor;
        /// <summary>
        /// Stays Guid.Empty unless a constructor marks the row as shared.
        /// </summary>
        private Guid sharedGuid = Guid.Empty;

        /// <summary>
        /// Builds a row from a type's parameter and a value the caller has already read. A string
        /// goes to the value field and a double to DoubleValue; any other object leaves both at
        /// their defaults. allTypesCache lets AddValues reuse ElementType objects the caller
        /// already holds instead of calling GetElement for each similar type.
        /// </summary>
        public EnvPlantingParameter(FamilySymbol symbolItem, Parameter parameter, object value,
            Dictionary<ElementId, ElementType> allTypesCache = null)
        {
            Doc = symbolItem.Document;
            var clOldConnector = new clOldConnector(Doc);
            canModifyMeasurable = false;
            Id = parameter.Id;
            Name = parameter.Definition.Name;
            ParameterOldConnectorUnitType = clOldConnector.GetInternalUnitType(parameter.Definition);
            ParameterDataType = parameter.Definition.GetDataType();
            ReadOnlyParameter = parameter.IsReadOnly;
            FieldType = DataGridFieldType.TextBox;

            // Symbol size and scale factor are recognised only on length parameters with these
            // exact names. A parameter of another data type with either name gets neither flag.
            if (ParameterDataType.NameEquals(SpecTypeId.Length))
            {
                if (Name == "ky_RFA_PROJECTS_PLANT_WIDTH_PROJECT")
                    IsSymbolSize = true;
                else if (Name == "ky_RFA_PLANT_SCALE_FACTOR_PARAMETER") IsScaleFactor = true;
            }

            // Assigned to the field rather than through Value, so the starting text is not
            // recorded as an edit.
            if (value is string str)
                this.value = str;
            else if (value is double d)
            {
                // Example: value 2.5 sets the flag, and DoubleValue = 2.5 then clears it without
                // touching wasModified. A later user edit to 3.0 stores 2.5 in oldDoubleValue.
                isInitialDoubleValue = true;
                DoubleValue = d;
            }

            // Must come before the data-type branches, because the text branch and AddValues both
            // read BuiltInParameter. When the definition is not an InternalDefinition, the
            // property keeps its default.
            if (parameter.Definition is InternalDefinition definition) BuiltInParameter = definition.BuiltInParameter;

            if (ParameterDataType.NameEquals(SpecTypeId.Reference.Material))
            {
                FieldType = DataGridFieldType.Material;
                // The id comes from the parameter and the name from the string value passed in.
                // The field is set directly, so it does not count as an edit.
                materialValue = new EnvUIMaterial { Id = parameter.AsElementId(), Name = Value };
            }
            else if (ParameterDataType.NameEquals(SpecTypeId.Reference.Image))
            {
                // Only shared image parameters become Image rows; a non-shared one stays a TextBox
                // row.
                if (parameter.IsShared)
                {
                    SharedGuid = parameter.GUID;
                    IsShared = true;
                    FieldType = DataGridFieldType.Image;
                    // b records whether the stored id resolved to an ImageType. A null, invalid or
                    // non-image id leaves the row with an empty EnvAssociatedImage.
                    var b = false;
                    if (parameter.AsElementId() != null)
                        if (!parameter.AsElementId().Equals(ElementId.InvalidElementId))
                            if (Doc.GetElement(parameter.AsElementId()) is ImageType imageType)
                            {
                                b = true;
                                imageValue = new EnvAssociatedImage(imageType);
                            }

                    if (!b) imageValue = new EnvAssociatedImage();
                }
            }
            else if (ParameterDataType.NameEquals(SpecTypeId.String.Text))
            {
                // Text parameters split three ways: Type Mark becomes a TypeMark row, Type Name
                // becomes a TypeName row that is forced writable, and any other text parameter
                // becomes an editable combo box filled from sibling types.
                if (!BuiltInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_MARK))
                {
                    if (BuiltInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_NAME))
                    {
                        FieldType = DataGridFieldType.TypeName;
                        IsTypeName = true;
                        ReadOnlyParameter = false;
                    }
                    else
                    {
                        ComboValues = new List<string>();
                        FieldType = DataGridFieldType.ComboBox;
                        // Relies on id, BuiltInParameter and value already being set above.
                        // AddValues finds the parameter on each sibling type by id or built-in,
                        // then seeds the combo text from value.
                        AddValues(symbolItem, allTypesCache);
                        EditableCombobox = true;
                    }
                }
                else
                {
                    FieldType = DataGridFieldType.TypeMark;
                }
            }
            else if (UnitUtils.IsMeasurableSpec(ParameterDataType))
            {
                FieldType = DataGridFieldType.Measurable;

                // A read-only measurable parameter keeps both edit flags false.
                if (!ReadOnlyParameter)
                {
                    canModifyMeasurable = true;
                    isMeasurableEditable = true;
                }
            }

            // Runs for every data type, so each row from this constructor gets a group and its
            // display label.
            ParameterGroup = parameter.Definition.ParameterGroup;
            ParameterGroupName = LabelUtils.GetLabelFor(ParameterGroup);
        }

        /// <summary>
        /// Builds a row from a family parameter. Unlike the symbol constructor, it reads no value,
        /// leaves ComboValues as an empty list, makes Image rows whether or not the parameter is
        /// shared, and leaves Type Mark as a TextBox row.
        /// </summary>
        public EnvPlantingParameter(Document doc, FamilyParameter parameter)
        {
            Doc = doc;
            var clOldConnector = new clOldConnector(doc);
            Id = parameter.Id;
            Name = parameter.Definition.Name;
            ParameterOldConnectorUnitType = clOldConnector.GetInternalUnitType(parameter.Definition);
            ParameterDataType = parameter.Definition.GetDataType();
            ReadOnlyParameter = parameter.IsReadOnly;
            FieldType = DataGridFieldType.TextBox;

            if (parameter.Definition is InternalDefinition definition) BuiltInParameter = definition.BuiltInParameter;

            if (ParameterDataType.NameEquals(SpecTypeId.Reference.Material))
            {
                FieldType = DataGridFieldType.Material;
            }
            else if (ParameterDataType.NameEquals(SpecTypeId.Reference.Image))
            {
                imageValue = new EnvAssociatedImage();
                FieldType = DataGridFieldType.Image;
            }
            else if (ParameterDataType.NameEquals(SpecTypeId.String.Text))
            {
                if (!BuiltInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_MARK))
                {
                    ComboValues = new List<string>();
                    FieldType = DataGridFieldType.ComboBox;
                    EditableCombobox = true;
                }
            }
            else if (UnitUtils.IsMeasurableSpec(ParameterDataType))
            {
                FieldType = DataGridFieldType.Measurable;
            }

            ParameterGroup = parameter.Definition.ParameterGroup;
            ParameterGroupName = LabelUtils.GetLabelFor(ParameterGroup);
        }

        /// <summary>
        /// Builds a row from a parameter element in the document. ReadOnlyParameter is never
        /// assigned here and stays false, and a non-shared image parameter stays a TextBox row.
        /// </summary>
        public EnvPlantingParameter(Document doc, ParameterElement parameter)
        {
            Doc = doc;
            Id = parameter.Id;
            Name = parameter.Name;
            var clOldConnector = new clOldConnector(doc);
            ParameterOldConnectorUnitType = clOldConnector.GetInternalUnitType(parameter.GetDefinition());
            ParameterDataType = parameter.GetDefinition().GetDataType();
            // Taken from the definition before the text branch below, which compares against Type
            // Mark and Type Name.
            BuiltInParameter = parameter.GetDefinition().BuiltInParameter;
            FieldType = DataGridFieldType.TextBox;

            if (ParameterDataType.NameEquals(SpecTypeId.Reference.Material))
            {
                FieldType = DataGridFieldType.Material;
            }
            else if (ParameterDataType.NameEquals(SpecTypeId.Reference.Image))
            {
                if (parameter is SharedParameterElement)
                {
                    imageValue = new EnvAssociatedImage();
                    FieldType = DataGridFieldType.Image;
                }
            }
            else if (ParameterDataType.NameEquals(SpecTypeId.String.Text))
            {
                if (!BuiltInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_MARK))
                {
                    if (BuiltInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_NAME))
                    {
                        FieldType = DataGridFieldType.TypeName;
                        IsTypeName = true;
                    }
                    else
                    {
                        ComboValues = new List<string>();
                        FieldType = DataGridFieldType.ComboBox;
                        EditableCombobox = true;
                    }
                }
                else
                {
                    FieldType = DataGridFieldType.TypeMark;
                }
            }
            else if (UnitUtils.IsMeasurableSpec(ParameterDataType))
            {
                FieldType = DataGridFieldType.Measurable;
            }

            ParameterGroup = parameter.GetDefinition().ParameterGroup;
            ParameterGroupName = LabelUtils.GetLabelFor(ParameterGroup);

            // A SharedParameterElement supplies its GUID. Any other ParameterElement is marked
            // IsProject instead.
            if (parameter is SharedParameterElement sharedParameterElement)
            {
                IsShared = true;
                SharedGuid = sharedParameterElement.GuidValue;
            }
            else
            {
                IsProject = true;
            }
        }

        /// <summary>
        /// Builds a row for the built-in Type Name or Type Mark, or a placeholder with just a name.
        /// When isTypeName and isTypeMark are both true, isTypeName takes precedence.
        /// </summary>
        public EnvPlantingParameter(Document doc, string parameterName, bool isTypeName, bool isTypeMark = false)
        {
            Doc = doc;
            IsTypeName = isTypeName;
            if (isTypeName)
            {
                BuiltInParameter = BuiltInParameter.ALL_MODEL_TYPE_NAME;
                // The id is built from the built-in enum value, not looked up as an element in the
                // document.
                Id = new ElementId(BuiltInParameter.ALL_MODEL_TYPE_NAME);
                Name = LabelUtils.GetLabelFor(BuiltInParameter);
                FieldType = DataGridFieldType.TypeName;
                ReadOnlyParameter = false;
                ParameterDataType = SpecTypeId.String.Text;
            }
            else
            {
                if (isTypeMark)
                {
                    BuiltInParameter = BuiltInParameter.ALL_MODEL_TYPE_MARK;
                    Id = new ElementId(BuiltInParameter.ALL_MODEL_TYPE_MARK);
                    Name = LabelUtils.GetLabelFor(BuiltInParameter);
                    FieldType = DataGridFieldType.TypeMark;
                    ReadOnlyParameter = false;
                    ParameterDataType = SpecTypeId.String.Text;
                }
                else
                {
                    // A placeholder gets only its name: Id and ParameterDataType stay null, and
                    // FieldType keeps its default.
                    IsNoneParameter = true;
                    Name = parameterName;
                }
            }
        }

        /// <summary>
        /// Builds a row for a parameter that does not exist yet and marks it IsTempForCreation.
        /// Only the Image, SymbolSize and ScaleFactor modes set a field type; any other mode sets
        /// just the name and the flag.
        /// </summary>
        public EnvPlantingParameter(Document doc, string parameterName, TempParameterMode tempParameterMode)
        {
            IsTempForCreation = true;
            Doc = doc;
            Name = parameterName;
            if (tempParameterMode.Equals(TempParameterMode.Image))
            {
                imageValue = new EnvAssociatedImage();
                // Each call draws a new GUID, so every temporary image row gets its own identity
                // for later creation.
                SharedGuid = Guid.NewGuid();
                IsShared = true;
                FieldType = DataGridFieldType.Image;
                ParameterDataType = SpecTypeId.Reference.Image;
                ParameterGroup = BuiltInParameterGroup.PG_REFERENCE_GEOMETRY;
                ParameterGroupName = LabelUtils.GetLabelFor(ParameterGroup);
            }
            else if (tempParameterMode.Equals(TempParameterMode.SymbolSize))
            {
                IsSymbolSize = true;
                FieldType = DataGridFieldType.Measurable;
                // Length is stored in decimal feet, Revit's internal length unit, for both the
                // size and scale-factor rows.
                ParameterOldConnectorUnitType = InternalUnitType.DecimalFeet;
                ParameterDataType = SpecTypeId.Length;
                ParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                ParameterGroupName = LabelUtils.GetLabelFor(ParameterGroup);
            }
            else if (tempParameterMode.Equals(TempParameterMode.ScaleFactor))
            {
                IsScaleFactor = true;
                // Unlike the symbol-size row, the scale-factor row is read-only and goes in the
                // INVALID group.
                ReadOnlyParameter = true;
                FieldType = DataGridFieldType.Measurable;
                ParameterOldConnectorUnitType = InternalUnitType.DecimalFeet;
                ParameterDataType = SpecTypeId.Length;
                ParameterGroup = BuiltInParameterGroup.INVALID;
                ParameterGroupName = LabelUtils.GetLabelFor(ParameterGroup);
            }
        }

        /// <summary>
        /// Used by Clone, which then fills the fields itself.
        /// </summary>
        public EnvPlantingParameter()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsEnabledInUI
        {
            get => enabled;
            set
            {
                enabled = value;
                OnPropertyChanged();
            }
        }

        public bool ReadOnlyParameter
        {
            get => readOnlyParameter;
            set
            {
                readOnlyParameter = value;
                OnPropertyChanged();
            }
        }

        public ElementId Id
        {
            get => id;
            set
            {
                id = value;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Example: with value "A", setting "B" stores "A" in oldValue. A further set to "C" keeps
        /// oldValue as "A", because wasModified is already true.
        /// </summary>
        public string Value
        {
            get => value;
            set
            {
                if (!wasModified) oldValue = this.value;
                this.value = value;
                wasModified = true;
                OnPropertyChanged();
            }
        }

        public double DoubleValue
        {
            get => doubleValue;
            set
            {
                // Once the initial assignment has cleared isInitialDoubleValue, this behaves like
                // the Value setter: only the first edit fills oldDoubleValue.
                if (!isInitialDoubleValue)
                {
                    if (!wasModified) oldDoubleValue = doubleValue;
                    wasModified = true;
                }
                else
                {
                    isInitialDoubleValue = false;
                }

                doubleValue = value;
                OnPropertyChanged();
            }
        }

        public BuiltInParameterGroup ParameterGroup
        {
            get => parameterGroup;
            set
            {
                parameterGroup = value;
                OnPropertyChanged();
            }
        }

        public string ParameterGroupName
        {
            get => parameterGroupName;
            set
            {
                parameterGroupName = value;
                OnPropertyChanged();
            }
        }

        public string DummyStringForThirdColumn => dummyStringForThirdColumn;

        public DataGridFieldType FieldType
        {
            get => fieldType;
            set
            {
                fieldType = value;
                OnPropertyChanged();
            }
        }

        public bool EditableCombobox
        {
            get => editableCombobox;
            set
            {
                editableCombobox = value;
                OnPropertyChanged();
            }
        }

        public List<string> ComboValues
        {
            get => comboValues;
            set
            {
                comboValues = value;
                OnPropertyChanged();
            }
        }

        public string SelectedComboValue
        {
            get => selectedComboValue;
            set
            {
                selectedComboValue = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Tracks the editable combo text the same way Value tracks plain text, keeping the
        /// pre-edit text in oldComboBoxText.
        /// </summary>
        public string СomboBoxText
        {
            get => сomboBoxText;
            set
            {
                if (!wasModified) oldComboBoxText = сomboBoxText;
                сomboBoxText = value;
                wasModified = true;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Keeps the previous material object in oldMaterialValue only when no tracked edit has
        /// happened yet.
        /// </summary>
        public EnvUIMaterial MaterialValue
        {
            get => materialValue;
            set
            {
                if (!wasModified) oldMaterialValue = materialValue;
                materialValue = value;
                wasModified = true;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Keeps the previous image object in oldImageValue only when no tracked edit has happened
        /// yet.
        /// </summary>
        public EnvAssociatedImage ImageValue
        {
            get => imageValue;
            set
            {
                if (!wasModified) oldImageValue = imageValue;
                imageValue = value;
                wasModified = true;
                OnPropertyChanged();
            }
        }

        public InternalUnitType ParameterOldConnectorUnitType
        {
            get => parameterOldConnectorUnitType;
            set
            {
                parameterOldConnectorUnitType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Setting this to false re-arms old-value capture for the next edit. It raises no
        /// notification.
        /// </summary>
        public bool WasModified
        {
            get => wasModified;
            set => wasModified = value;
        }

        public string OldValue
        {
            get => oldValue;
            set => oldValue = value;
        }

        /// <summary>
        /// Null for placeholder rows and for temporary rows in modes other than the three listed in
        /// that constructor.
        /// </summary>
        public ForgeTypeId ParameterDataType
        {
            get => parameterDataType;
            set => parameterDataType = value;
        }

        public Document Doc { get; set; }

        public BuiltInParameter BuiltInParameter
        {
            get => builtInParameter;
            set => builtInParameter = value;
        }

        /// <summary>
        /// Fills ComboValues with the distinct non-empty values this parameter has on the symbol's
        /// similar types. Each type comes from the cache when present, otherwise from the document.
        /// The list then ends with the row's own current value.
        /// </summary>
        private void AddValues(FamilySymbol that, Dictionary<ElementId, ElementType> dict)
        {
            ComboValues = new List<string>();
            var strs = that.GetSimilarTypes().ToList();
            var extendedTypes = new List<ElementType>(strs.Count);
            foreach (var e in strs)
                if (dict != null && dict.TryGetValue(e, out var cached))
                    extendedTypes.Add(cached);
                else
                    extendedTypes.Add(that.Document.GetElement(e) as ElementType);

            foreach (var item in extendedTypes)
            {
                var paramValue = string.Empty;
                // A parameter whose BuiltInParameter is INVALID is found on each type by matching
                // id; a built-in one is read through get_Parameter.
                if (BuiltInParameter.Equals(BuiltInParameter.INVALID))
                    paramValue = item.Parameters.Cast<Parameter>().Where(IsParameterIdEqual)
                        .FirstOrDefault()?.AsString() ?? string.Empty;
                else
                    paramValue = item.get_Parameter(BuiltInParameter)?.AsString() ?? string.Empty;

                // Missing or empty strings become string.Empty and are dropped, so only non-empty
                // values enter the list.
                var isParameterValueEmpty = paramValue != string.Empty;
                if (isParameterValueEmpty) ComboValues.Add(paramValue);
            }

            // GroupBy keeps first-seen order while removing repeats, e.g. ["Oak", "Pine", "Oak"]
            // becomes ["Oak", "Pine"].
            ComboValues = ComboValues.GroupBy(x => x).Select(x => x.Key).ToList();
            AddCurrentValueIfNotExisted();
        }

        /// <summary>
        /// Makes the combo text match the current value. The field is written directly, so seeding
        /// the text does not count as an edit.
        /// </summary>
        private void AddCurrentValueIfNotExisted()
        {
            var needAddcurrentValue = false;
            if (CollectionHelper.nm(ComboValues))
            {
                // HasCurrentValue compares each entry with the value field exactly, using
                // case-sensitive string equality.
                var equals = ComboValues.Where(HasCurrentValue).ToList();
                if (CollectionHelper.nm(equals))
                {
                    сomboBoxText = equals.First();
                    needAddcurrentValue = true;
                }
            }

            // If no entry matched, the current value is appended and used as the text. Either way,
            // the row's own value ends up in the list.
            if (!needAddcurrentValue)
            {
                ComboValues.Add(Value);
                сomboBoxText = Value;
            }
        }

        /// <summary>
        /// Finds this row's parameter on the given symbol and pairs it with the value that matches
        /// FieldType, ready for writing back to the model.
        /// </summary>
        public (Parameter parameter, object value) GetParameterWithValue(ElementId symbolId)
        {
            (Parameter parameter, object value) emptyTuple = (null, null);
            try
            {
                // Cleared first, so old-value capture is re-armed even when the call ends with the
                // empty tuple.
                WasModified = false;
                var symbol = Doc.GetElement(symbolId) as FamilySymbol;

                // Looks up by id first, then by name ignoring case, e.g. a row named "Height"
                // matches a parameter named "HEIGHT".
                var parameter = symbol.Parameters.Cast<Parameter>().Where(IsParameterIdEqual).FirstOrDefault();
                if (parameter == null)
                    parameter = symbol.Parameters.Cast<Parameter>().Where(IsParameterNameEqual).FirstOrDefault();

                if (parameter != null)
                {
                    // Combo rows return the edited combo text, not SelectedComboValue.
                    if (FieldType == DataGridFieldType.ComboBox) return (parameter, СomboBoxText);

                    if (FieldType == DataGridFieldType.TextBox ||
                        FieldType == DataGridFieldType.TypeName ||
                        FieldType == DataGridFieldType.TypeMark) return (parameter, Value);

                    // Material rows return the material's element id, not the object.
                    if (FieldType == DataGridFieldType.Material) return (parameter, MaterialValue.Id);

                    if (FieldType == DataGridFieldType.Image)
                    {
                        // Image rows return whatever ParametersBL.SetAssociateImageParameter
                        // produces for this row and document.
                        var elementId = ParametersBL.SetAssociateImageParameter(Doc, this);
                        return (parameter, elementId);
                    }

                    if (FieldType == DataGridFieldType.Measurable) return (parameter, DoubleValue);
                }
            }
            catch (Exception)
            {
            }

            // Reached when no parameter matches, when FieldType fits none of the cases, or when
            // any step throws: each of these yields (null, null).
            return emptyTuple;
        }

        /// <summary>
        /// Uses the same dispatch as GetParameterWithValue but needs no document lookup. Material
        /// returns null when no material is set.
        /// </summary>
        public object GetValue()
        {
            if (FieldType == DataGridFieldType.ComboBox)
                return СomboBoxText;
            if (FieldType == DataGridFieldType.TextBox ||
                FieldType == DataGridFieldType.TypeName ||
                FieldType == DataGridFieldType.TypeMark)
                return Value;
            if (FieldType == DataGridFieldType.Material)
                return MaterialValue?.Id;
            if (FieldType == DataGridFieldType.Measurable)
                return DoubleValue;

            // Every field type not matched above, including Image, falls through to the image id.
            return ImageValue.ImageTypeId;
        }

        public void UpdateComboValues(ElementId symbolId)
        {
            if (FieldType == DataGridFieldType.ComboBox)
            {
                var symbol = Doc.GetElement(symbolId);
            }
        }

        /// <summary>
        /// Copies by assigning fields directly, so no PropertyChanged fires and WasModified and the
        /// old values carry over unchanged. Material and image values, current and old, are copied
        /// through their own Clone.
        /// </summary>
        public EnvPlantingParameter Clone()
        {
            var cloned = new EnvPlantingParameter
            {
                builtInParameter = BuiltInParameter,
                comboValues = ComboValues, // List<string> - ссылочный тип, копируется ссылка
                Doc = Doc, // Document - ссылочный тип, копируется ссылка
                doubleValue = DoubleValue,
                dummyStringForThirdColumn = DummyStringForThirdColumn,
                editableCombobox = EditableCombobox,
                fieldType = FieldType,
                id = Id,
                enabled = IsEnabledInUI,
                IsProject = IsProject,
                IsShared = IsShared,
                IsTypeName = IsTypeName,
                IsNoneParameter = IsNoneParameter,
                IsScaleFactor = IsScaleFactor,
                IsSymbolSize = IsSymbolSize,

                materialValue = MaterialValue?.Clone(),
                imageValue = ImageValue?.Clone(),

                name = Name,
                oldComboBoxText = OldComboBoxText,
                oldMaterialValue = OldMaterialValue?.Clone(),
                oldImageValue = OldImageValue?.Clone(),
                oldValue = OldValue,
                parameterDataType = ParameterDataType,
                parameterGroup = ParameterGroup,
                parameterGroupName = ParameterGroupName,
                readOnlyParameter = ReadOnlyParameter,
                selectedComboValue = SelectedComboValue,
                SharedGuid = SharedGuid,
                сomboBoxText = СomboBoxText,
                wasModified = WasModified,
                value = Value
            };


            return cloned;
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter reports itself
        /// without passing a string.
        /// </summary>
        [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
        private void OnPropertyChanged(
            [System.Runtime.CompilerServices.CallerMemberName]
            string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public EnvUIMaterial OldMaterialValue
        {
            get => oldMaterialValue;
            set => oldMaterialValue = value;
        }

        public EnvAssociatedImage OldImageValue
        {
            get => oldImageValue;
            set => oldImageValue = value;
        }

        public string OldComboBoxText
        {
            get => oldComboBoxText;
            set => oldComboBoxText = value;
        }

        public double OldDoubleValue
        {
            get => oldDoubleValue;
            set => oldDoubleValue = value;
        }

        public bool IsShared
        {
            get => isShared;
            set => isShared = value;
        }

        public bool IsProject
        {
            get => isProject;
            set => isProject = value;
        }

        public bool IsTypeName
        {
            get => isTypeName;
            set => isTypeName = value;
        }

        public Guid SharedGuid
        {
            get => sharedGuid;
            set => sharedGuid = value;
        }

        public bool IsTempForCreation
        {
            get => isTempForCreation;
            set => isTempForCreation = value;
        }

        public bool IsSymbolSize
        {
            get => isSymbolSize;
            set => isSymbolSize = value;
        }

        public bool IsScaleFactor
        {
            get => isScaleFactor;
            set => isScaleFactor = value;
        }

        public bool IsNoneParameter
        {
            get => isNoneParameter;
            set => isNoneParameter = value;
        }

        /// <summary>
        /// Compares against the id field, which is set before AddValues and GetParameterWithValue
        /// use this predicate.
        /// </summary>
        private bool IsParameterIdEqual(Parameter param) => param.Id.Equals(id);

        /// <summary>
        /// Uses the value field, so the combo text matches only an entry equal to the stored text.
        /// </summary>
        private bool HasCurrentValue(string item) => item.Equals(value);

        /// <summary>
        /// Lower-cases both sides, making this fallback lookup case-insensitive.
        /// </summary>
        private bool IsParameterNameEqual(Parameter param) =>
            string.Equals(param.Definition.Name.ToLower(), name.ToLower());
    }
}
