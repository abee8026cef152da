/*
 * Wraps one Revit family-type parameter as a bindable data-grid row. It picks an editor kind
 * (FieldType) from the parameter's data type and built-in identity, and keeps both the current
 * value and the value before editing. Five constructors build rows from: a live family-type
 * parameter with its value, a family parameter, a project or shared parameter element, a bare
 * type-name entry, or a temporary placeholder. Editing Value, DoubleValue, СomboBoxText,
 * MaterialValue or ImageValue records the first prior value and raises PropertyChanged.
 * GetParameterWithValue later finds the matching parameter on a chosen type, pairs it with the
 * value to write and clears WasModified; GetValue returns the same value without a lookup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ImportList.Common;
using Autodesk.Revit.DB;

namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public partial class EnvPlantingParameter : INotifyPropertyChanged
    {
        /// <summary>
        /// Document used for every lookup: GetElement in GetParameterWithValue and
        /// UpdateComboValues, and the image-type creation call.
        /// </summary>
        private Document _doc;
        private ElementId _id;
        private string _name;
        private string _value;
        private double _doubleValue;
        /// <summary>
        /// Double value as it was before the first edit; DoubleValue captures it only after the
        /// constructor's initial assignment has gone through.
        /// </summary>
        private double _oldDoubleValue;
        private BuiltInParameter _builtInParameter;
        private BuiltInParameterGroup _parameterGroup;
        private string _parameterGroupName;
        /// <summary>
        /// Unit type from clOldConnector.GetInternalUnitType, or UT_Length for the symbol-size and
        /// scale-factor placeholders.
        /// </summary>
        private InternalUnitType _parameterOldConnectorUnitType;
        private ForgeTypeId _parameterDataType;
        private string _dummyStringForThirdColumn;
        /// <summary>
        /// Editor kind chosen by the constructors; GetParameterWithValue and GetValue both branch
        /// on it to decide which value to return.
        /// </summary>
        private DataGridFieldType _fieldType;
        private bool _isEditableComboBox;
        private List<string> _comboValues;
        private string _selectedComboValue;
        private string _comboBoxText;
        /// <summary>
        /// The snapshot fields below hold the values from just before the first edit since
        /// WasModified was last cleared; later edits leave them untouched.
        /// </summary>
        private string _oldValue;
        private string _oldComboBoxText;
        private EnvUIMaterial _materialValue;
        private EnvUIMaterial _oldMaterialValue;
        private EnvAssociatedImage _imageValue;
        private EnvAssociatedImage _oldImageValue;
        private bool _isInstanceParameter;
        private bool _isLengthAreaVolumeSlopeOrAngle;
        private bool _isMeasurable;
        /// <summary>
        /// One-shot marker set by the first constructor just before it assigns DoubleValue, so that
        /// initial assignment is not counted as an edit.
        /// </summary>
        private bool _isDouble;
        /// <summary>
        /// Shared by all five editable value properties: once any of them is edited, none of the
        /// others captures an old value until this flag is cleared again.
        /// </summary>
        private bool _wasModified;
        private bool _isReadOnly;
        private bool _isEnabledInUI;
        private bool _isShared;
        private bool _isProject;
        private bool _isTypeName;
        private Guid _sharedGuid;
        private bool _isTempForCreation;
        private bool _isSymbolSize;
        private bool _isScaleFactor;
        /// <summary>
        /// Starts as None; among the constructors only the first one sets it, and Clone copies it.
        /// </summary>
        private EnvParameterType _entityType = EnvParameterType.None;

        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// value is expected to be the parameter's current value, already read as a string or a
        /// double; any other type leaves both Value and DoubleValue at their defaults.
        /// isInstanceParameter drives both IsInstanceParameter and EnvParameterType.
        /// </summary>
        public EnvPlantingParameter(Autodesk.Revit.DB.FamilySymbol familySymbol, Autodesk.Revit.DB.Parameter parameter, object value, bool isInstanceParameter = false)
        {
            _doc = familySymbol.Document;
            IsInstanceParameter = isInstanceParameter;
            EnvParameterType = isInstanceParameter ? EnvParameterType.InstanceParameter : EnvParameterType.TypeParameter;
            clOldConnector olcApp = new clOldConnector(_doc);

            _isLengthAreaVolumeSlopeOrAngle = false;
            _id = parameter.Id;
            _name = parameter.Definition.Name;
            _parameterOldConnectorUnitType = olcApp.GetInternalUnitType(parameter.Definition);
            _parameterDataType = parameter.Definition.GetDataType();
            _isReadOnly = parameter.IsReadOnly;
            _fieldType = DataGridFieldType.TextBox;

            // Symbol size and scale factor are recognised only when the data type is Length and
            // the name matches exactly.
            if (_parameterDataType.NameEquals(SpecTypeId.Length))
            {
                if (string.Equals(_name, Common.ParameterNames.SymbolSize))
                {
                    _isSymbolSize = true;
                }
                else if (string.Equals(_name, Common.ParameterNames.ScaleFactor))
                {
                    _isScaleFactor = true;
                }
            }

            //string value
            if (value is string s)
            {
                // Stored in the field rather than through Value, so no old value is captured and
                // WasModified stays false.
                _value = s;
            }
            //double value
            else if (value is double d)
            {
                _isDouble = true;
                // Goes through the setter while _isDouble is true, so the setter clears _isDouble
                // instead of setting WasModified. Example: d = 2.5 leaves DoubleValue 2.5,
                // OldDoubleValue 0 and WasModified false.
                DoubleValue = d;
            }

            // Must come before the text branch below, since the Type Mark, Type Name and ComboBox
            // choices and UpdateComboValues all read _builtInParameter.
            if (parameter.Definition is InternalDefinition internalDefinition)
            {
                _builtInParameter = internalDefinition.BuiltInParameter;
            }

            if (_parameterDataType.NameEquals(SpecTypeId.Reference.Material))
            {
                //это Материал (без движений)
                _fieldType = DataGridFieldType.Material;
                // The material's display name comes from the string value passed in; if a double
                // or other object was passed, Name is null.
                _materialValue = new EnvUIMaterial
                {
                    Id = parameter.AsElementId(),
                    Name = _value
                };
            }
            else if (_parameterDataType.NameEquals(SpecTypeId.Reference.Image))
            {
                //Это фотографии
                if (parameter.IsShared)
                {
                    // Only shared image parameters become Image rows here; a non-shared image
                    // parameter keeps the TextBox field type and no image value.
                    _sharedGuid = parameter.GUID;
                    _isShared = true;
                    _fieldType = DataGridFieldType.Image;
                    var isImageValid = false;
                    // If the stored id is null, invalid or does not resolve to an ImageType, an
                    // empty EnvAssociatedImage is used instead, so a shared image row always has
                    // an ImageValue.
                    if (parameter.AsElementId() != null)
                    {
                        if (!parameter.AsElementId().Equals(ElementId.InvalidElementId))
                        {
                            var fetchedImageType = _doc.GetElement(parameter.AsElementId()) as ImageType;
                            if (fetchedImageType != null)
                            {
                                isImageValid = true;
                                _imageValue = new EnvAssociatedImage(fetchedImageType);
                            }
                        }
                    }

                    if (!isImageValid)
                    {
                        _imageValue = new EnvAssociatedImage();
                    }
                }
            }
            else if (_parameterDataType.NameEquals(SpecTypeId.String.Text))
            {
                // Text parameters split three ways: Type Mark, Type Name (made writable even if
                // Revit reports it read-only), and every other text parameter as an editable combo
                // box.
                if (!_builtInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_MARK))
                {
                    if (_builtInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_NAME))
                    {
                        //Это Имя типа
                        _fieldType = DataGridFieldType.TypeName;
                        _isTypeName = true;
                        _isReadOnly = false;
                    }
                    else
                    {
                        //Это Комментарии
                        _comboValues = new List<string>();
                        _fieldType = DataGridFieldType.ComboBox;
                        _isEditableComboBox = true;
                        // Called only after _id, _builtInParameter and _value are set, because the
                        // sibling-type lookup and the initial combo text read all three.
                        UpdateComboValues(familySymbol);
                    }
                }
                else
                {
                    //Это Маркировка типа
                    _fieldType = DataGridFieldType.TypeMark;
                }
            }
            else if (UnitUtils.IsMeasurableSpec(_parameterDataType))
            {
                //Для чисел 
                _fieldType = DataGridFieldType.Measurable;
                // Read-only measurable parameters still get the Measurable field type but leave
                // both measurable flags false.
                if (!_isReadOnly)
                {
                    //value is Length or Area or Volume or Slope or Angle
                    _isLengthAreaVolumeSlopeOrAngle = true;
                    _isMeasurable = true;
                }
            }

            // Group and its localized label come from the definition in every branch.
            _parameterGroup = parameter.Definition.ParameterGroup;
            _parameterGroupName = LabelUtils.GetLabelFor(_parameterGroup);
        }

        /// <summary>
        /// Builds a row from a family parameter without any value. Combo rows get an empty list and
        /// UpdateComboValues is not called, so they stay empty until the public UpdateComboValues
        /// is called with a type id.
        /// </summary>
        public EnvPlantingParameter(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.FamilyParameter parameter)
        {
            _doc = doc;
            clOldConnector olcApp = new clOldConnector(doc);
            _id = parameter.Id;
            _name = parameter.Definition.Name;
            _parameterOldConnectorUnitType = olcApp.GetInternalUnitType(parameter.Definition);
            _parameterDataType = parameter.Definition.GetDataType();
            // Unlike the first constructor, the Type Name branch here does not force the row
            // writable; the read-only state is kept as reported.
            _isReadOnly = parameter.IsReadOnly;
            _fieldType = DataGridFieldType.TextBox;

            if (parameter.Definition is InternalDefinition internalDefinition)
            {
                _builtInParameter = internalDefinition.BuiltInParameter;
            }

            if (_parameterDataType.NameEquals(SpecTypeId.Reference.Material))
            {
                //это Материал (без движений)
                _fieldType = DataGridFieldType.Material;
            }
            else if (_parameterDataType.NameEquals(SpecTypeId.Reference.Image))
            {
                //Это фотографии
                _imageValue = new EnvAssociatedImage();
                // Any image data type becomes an Image row here, shared or not, with an empty
                // image.
                _fieldType = DataGridFieldType.Image;
            }
            else if (_parameterDataType.NameEquals(SpecTypeId.String.Text))
            {
                if (!_builtInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_MARK))
                {
                    if (_builtInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_NAME))
                    {
                        //Это Имя типа
                        _fieldType = DataGridFieldType.TypeName;
                        _isTypeName = true;
                    }
                    else
                    {
                        //Это Комментарии
                        _comboValues = new List<string>();
                        _fieldType = DataGridFieldType.ComboBox;
                        _isEditableComboBox = true;
                    }
                }
                else
                {
                    //Это Маркировка типа
                    _fieldType = DataGridFieldType.TypeMark;
                }
            }
            else if (UnitUtils.IsMeasurableSpec(_parameterDataType))
            {
                //Для чисел 
                _fieldType = DataGridFieldType.Measurable;
            }

            _parameterGroup = parameter.Definition.ParameterGroup;
            _parameterGroupName = LabelUtils.GetLabelFor(_parameterGroup);
        }
    
        /// <summary>
        /// Builds a row from a project or shared parameter definition, before any type value
        /// exists. No value or read-only flag is filled in. _builtInParameter is taken from the
        /// element's definition before the Type Mark and Type Name tests.
        /// </summary>
        public EnvPlantingParameter(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ParameterElement parameter)
        {
            _doc = doc;
            _id = parameter.Id;
            _name = parameter.Name;
            clOldConnector olcApp = new clOldConnector(doc);

            _parameterOldConnectorUnitType = olcApp.GetInternalUnitType(parameter.GetDefinition());
            _parameterDataType = parameter.GetDefinition().GetDataType();
            _builtInParameter = parameter.GetDefinition().BuiltInParameter;

            // определяемся с полем ввода параметра
            _fieldType = DataGridFieldType.TextBox;

            if (_parameterDataType.NameEquals(SpecTypeId.Reference.Material))
            {
                //это Материал (без движений)
                _fieldType = DataGridFieldType.Material;
            }
            else if (_parameterDataType.NameEquals(SpecTypeId.Reference.Image))
            {
                //Это фотографии
                if (parameter is SharedParameterElement)
                {
                    // Only shared parameter elements get the Image field type; a project image
                    // parameter stays a TextBox.
                    _imageValue = new EnvAssociatedImage();
                    _fieldType = DataGridFieldType.Image;
                }
            }
            else if (_parameterDataType.NameEquals(SpecTypeId.String.Text))
            {
                if (!_builtInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_MARK))
                {
                    if (_builtInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_NAME))
                    {
                        //Это Имя типа
                        _fieldType = DataGridFieldType.TypeName;
                        _isTypeName = true;
                    }
                    else
                    {
                        //Это Комментарии
                        _comboValues = new List<string>();
                        _fieldType = DataGridFieldType.ComboBox;
                        _isEditableComboBox = true;
                    }
                }
                else
                {
                    //Это Маркировка типа
                    _fieldType = DataGridFieldType.TypeMark;
                }
            }
            else if (UnitUtils.IsMeasurableSpec(_parameterDataType))
            {
                //Для чисел 
                _fieldType = DataGridFieldType.Measurable;
            }

            _parameterGroup = parameter.GetDefinition().ParameterGroup;
            _parameterGroupName = LabelUtils.GetLabelFor(_parameterGroup);

            // Each row built here is marked either shared, with its GUID, or project; among the
            // constructors only this one sets IsProject.
            if (parameter is SharedParameterElement sharedParameterElement)
            {
                _isShared = true;
                _sharedGuid = sharedParameterElement.GuidValue;
            }
            else
            {
                _isProject = true;
            }
        }
        
        /// <summary>
        /// Builds a name-only row. When isTypeName is true it becomes a writable Type Name text row
        /// whose id is the built-in parameter's id; otherwise only the document and name are set.
        /// </summary>
        public EnvPlantingParameter(Autodesk.Revit.DB.Document doc, string parameterName, bool isTypeName)
        {
            _doc = doc;
            _name = parameterName;
            _isTypeName = isTypeName;
            if (isTypeName)
            {
                _builtInParameter = BuiltInParameter.ALL_MODEL_TYPE_NAME;
                _id = new ElementId(BuiltInParameter.ALL_MODEL_TYPE_NAME);
                _fieldType = DataGridFieldType.TypeName;
                _isReadOnly = false;
                _parameterDataType = SpecTypeId.String.Text;
            }
        }
        /// <summary>
        /// Builds a placeholder row (IsTempForCreation) for a parameter not yet present. Each
        /// handled mode sets its field type, data type and group and stops there; any other mode
        /// leaves only the document and name.
        /// </summary>
        public EnvPlantingParameter(Autodesk.Revit.DB.Document doc, string parameterName, TempParameterMode tempParameterMode)
        {
            _isTempForCreation = true;
            _doc = doc;
            _name = parameterName;
            if (tempParameterMode.Equals(TempParameterMode.Image))
            {
                _imageValue = new EnvAssociatedImage();
                // A fresh GUID is generated for every placeholder image row, so two placeholders
                // never share one.
                _sharedGuid = Guid.NewGuid();
                _isShared = true;
                _fieldType = DataGridFieldType.Image;
                _parameterDataType = SpecTypeId.Reference.Image;
                _parameterGroup = BuiltInParameterGroup.PG_IMAGE;
                _parameterGroupName = LabelUtils.GetLabelFor(_parameterGroup);
                return;
            }

            if (tempParameterMode.Equals(TempParameterMode.SymbolSize))
            {
                _isSymbolSize = true;
                _fieldType = DataGridFieldType.Measurable;
                _parameterOldConnectorUnitType = InternalUnitType.UT_Length;
                _parameterDataType = SpecTypeId.Length;
                _parameterGroup = BuiltInParameterGroup.PG_GENERAL;
                _parameterGroupName = LabelUtils.GetLabelFor(_parameterGroup);
                return;
            }

            if (tempParameterMode.Equals(TempParameterMode.ScaleFactor))
            {
                _isScaleFactor = true;
                // Scale-factor placeholders are read-only and use the INVALID group, unlike symbol
                // size, which stays editable under PG_GENERAL.
                _isReadOnly = true;
                _fieldType = DataGridFieldType.Measurable;
                _parameterOldConnectorUnitType = InternalUnitType.UT_Length;
                _parameterDataType = SpecTypeId.Length;
                _parameterGroup = BuiltInParameterGroup.INVALID;
                _parameterGroupName = LabelUtils.GetLabelFor(_parameterGroup);
            }
        }

        /// <summary>
        /// Empty constructor used by Clone, which fills private fields through an object
        /// initializer; on its own it sets no document, field type or id.
        /// </summary>
        public EnvPlantingParameter()
        {
            
        }

        #region Properties

        public bool IsInstanceParameter
        {
            get => _isInstanceParameter;
            set
            {
                _isInstanceParameter = value;
                OnPropertyChanged(nameof(IsInstanceParameter));
            }
        }

        public bool IsEnabledInUI
        {
            get => _isEnabledInUI;
            set
            {
                _isEnabledInUI = value;
                OnPropertyChanged(nameof(IsEnabledInUI));
            }
        }

        public bool ReadOnlyParameter
        {
            get => _isReadOnly;
            set
            {
                _isReadOnly = value;
                OnPropertyChanged(nameof(ReadOnlyParameter));
            }
        }
        
        public ElementId Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Value
        {
            get => _value;
            set
            {
                // Old value is captured only on the first edit since WasModified was cleared.
                // Example: with Value "A", setting "B" then "C" leaves OldValue "A" and Value "C".
                if (!_wasModified)
                {
                    _oldValue = _value;
                }

                _value = value;
                _wasModified = true;
                OnPropertyChanged(nameof(Value));
            }
        }

        public double DoubleValue
        {
            get => _doubleValue;
            set
            {
                // When _isDouble is set, this assignment clears the flag and skips both the
                // old-value capture and WasModified. The first real edit afterwards then records
                // the initial value as OldDoubleValue.
                if (!_isDouble)
                {
                    if (!_wasModified)
                    {
                        _oldDoubleValue = _doubleValue;
                    }

                    _wasModified = true;
                }
                else
                {
                    _isDouble = false;
                }

                _doubleValue = value;
                OnPropertyChanged(nameof(DoubleValue));
            }
        }

        public BuiltInParameterGroup ParameterGroup
        {
            get => _parameterGroup;
            set
            {
                _parameterGroup = value;
                OnPropertyChanged(nameof(ParameterGroup));
            }
        }

        public string ParameterGroupName
        {
            get => _parameterGroupName;
            set
            {
                _parameterGroupName = value;
                OnPropertyChanged(nameof(ParameterGroupName));
            }
        }
        /// <summary>
        /// Read-only property with no setter; Clone copies its backing field.
        /// </summary>
        public string DummyStringForThirdColumn
        {
            get => _dummyStringForThirdColumn;
        }

        public DataGridFieldType FieldType
        {
            get => _fieldType;
            set
            {
                _fieldType = value;
                OnPropertyChanged(nameof(FieldType));
            }
        }

        public bool EditableCombobox
        {
            get => _isEditableComboBox;
            set
            {
                _isEditableComboBox = value;
                OnPropertyChanged(nameof(EditableCombobox));
            }
        }

        public List<string> ComboValues
        {
            get => _comboValues;
            set
            {
                _comboValues = value;
                OnPropertyChanged(nameof(ComboValues));
            }
        }

        public string SelectedComboValue
        {
            get => _selectedComboValue;
            set
            {
                _selectedComboValue = value;
                OnPropertyChanged(nameof(SelectedComboValue));
            }
        }

        public string СomboBoxText
        {
            get => _comboBoxText;
            set
            {
                if (!_wasModified)
                {
                    // The snapshot takes SelectedComboValue, not the previous combo text.
                    _oldComboBoxText = SelectedComboValue;
                }
                _comboBoxText = value;
                _wasModified = true;
                OnPropertyChanged(nameof(СomboBoxText));
            }
        }
    
        public EnvUIMaterial MaterialValue
        {
            get => _materialValue;
            set
            {
                if (!_wasModified)
                {
                    // The replaced material object itself is kept as the old value, with no copy
                    // made.
                    _oldMaterialValue = _materialValue;
                }
                _materialValue = value;
                _wasModified = true;
                OnPropertyChanged(nameof(MaterialValue));
            }
        }

        public EnvAssociatedImage ImageValue
        {
            get => _imageValue;
            set
            {
                if (!_wasModified)
                {
                    // The replaced image object itself is kept as the old value, with no copy
                    // made.
                    _oldImageValue = _imageValue;
                }

                _imageValue = value;
                _wasModified = true;
                OnPropertyChanged(nameof(ImageValue));
            }
        }

        public InternalUnitType ParameterOldConnectorUnitType
        {
            get => _parameterOldConnectorUnitType;
            set
            {
                _parameterOldConnectorUnitType = value;
                OnPropertyChanged(nameof(ParameterOldConnectorUnitType));
            }
        }

        /// <summary>
        /// Plain setter with no PropertyChanged. Clearing it, as GetParameterWithValue does, lets
        /// the editable properties capture new old values on the next edit.
        /// </summary>
        public bool WasModified
        {
            get => _wasModified;
            set => _wasModified = value;
        }
        /// <summary>
        /// Set directly without notification and without touching WasModified.
        /// </summary>
        public string OldValue
        {
            get => _oldValue;
            set => _oldValue = value;
        }
        public ForgeTypeId ParameterDataType
        {
            get => _parameterDataType;
            set => _parameterDataType = value;
        }

        public BuiltInParameter BuiltInParameter
        {
            get => _builtInParameter;
            set => _builtInParameter = value;
        }
        public EnvParameterType EnvParameterType
        {
            get => _entityType;
            set
            {
                _entityType = value;
                OnPropertyChanged(nameof(EnvParameterType));
            }
        }

        //Основное для логики записи параметров в Revit
        private void UpdateComboValues(Autodesk.Revit.DB.FamilySymbol symbol)
        {
            // Collects the values this parameter holds on the symbol's similar types, drops
            // missing and empty ones, removes duplicates in first-seen order, then picks the combo
            // text.
            var typesIds = symbol.GetSimilarTypes().ToList();
            var types = typesIds.Select(x => symbol.Document.GetElement(x)).ToList();
            _comboValues = new List<string>();

            foreach (var elementType in types)
            {
                //Для комментариев - работа через BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, для остальных кастомных параметров через Имя
                var s = string.Empty;
                // Parameters without a built-in identity are matched by this row's Id; built-in
                // ones are read with get_Parameter. A missing parameter or null string yields
                // string.Empty and is skipped.
                if (_builtInParameter.Equals(BuiltInParameter.INVALID))
                {
                    s = elementType.Parameters.Cast<Autodesk.Revit.DB.Parameter>().FirstOrDefault(p => p.Id.Equals(Id))
                        ?.AsString() ?? string.Empty;
                }
                else
                {
                    s = elementType.get_Parameter(_builtInParameter)?.AsString() ?? string.Empty;
                }

                if (s != string.Empty)
                {
                    _comboValues.Add(s);
                }
            }

            // GroupBy keeps the first occurrence of each distinct string in order. Example: values
            // "A", "B", "A" give ["A", "B"].
            _comboValues = _comboValues.GroupBy(x => x)
                .Select(ds => ds.Key).ToList();

            UpdateComboBoxText();
        }

        private void UpdateComboBoxText()
        {
            // Sets the combo text to the current _value: if the list already holds it, the text is
            // taken from there; otherwise _value is appended so hand-typed text still shows.
            // Fields are written directly, so no PropertyChanged is raised and WasModified is
            // unchanged.
            var wasExchanged = false;
            if (CollectionHelper.IsListWithItems(_comboValues))
            {
                // ParameterPredicate(string) is exact, case-sensitive equality with _value, so the
                // first match is _value itself.
                var textSuitableComboValues = _comboValues.Where(ParameterPredicate).ToList();
                if (CollectionHelper.IsListWithItems(textSuitableComboValues))
                {
                    _comboBoxText = textSuitableComboValues.First();
                    wasExchanged = true;
                }
            }

            if (!wasExchanged)
            {
                //если значения нет в списке - то добавляем. Это чтобы отображался забитый в ручную текст. 
                _comboValues.Add(_value);
                _comboBoxText = _value;
            }
        }

        #endregion

        #region Public Methods
        
        public (Autodesk.Revit.DB.Parameter revitParameter, object value) GetParameterWithValue(ElementId symbolId)
        {
            // Cleared first, so the next edit of any value property captures fresh old values.
            WasModified = false;

            var familySymbol = _doc.GetElement(symbolId) as FamilySymbol;
            // The parameter is found on the given type by this row's Id. When none matches, or the
            // field type is none of those handled below, the result is (null, null).
            var p = familySymbol.Parameters.Cast<Autodesk.Revit.DB.Parameter>().Where(ParameterPredicate)
                .FirstOrDefault();
            if (p != null)
            {
                if (FieldType == DataGridFieldType.ComboBox)
                {
                    return (p, СomboBoxText);
                }

                if (FieldType == DataGridFieldType.TextBox || FieldType == DataGridFieldType.TypeName ||
                    FieldType == DataGridFieldType.TypeMark)
                {
                    return (p, Value);
                }

                if (FieldType == DataGridFieldType.Material)
                {
                    // Material rows reaching here need MaterialValue set; among the constructors
                    // only the first one fills it.
                    return (p, MaterialValue.Id);
                }

                if (FieldType == DataGridFieldType.Image)
                {
                    // Image rows call PlantingParameterHelper.CreateParameterImageType with this
                    // row on every call and return the id it gives.
                    var photoId = PlantingParameterHelper.CreateParameterImageType(_doc, this);
                    return (p, photoId);
                }

                if (FieldType == DataGridFieldType.Measurable)
                {
                    return (p, DoubleValue);
                }
            }

            return (null, null);
        }

        public object GetValue()
        {
            // Same mapping as GetParameterWithValue, but with no parameter lookup and no change to
            // WasModified; any field type not named falls through to ImageValue.ImageTypeId.
            return FieldType == DataGridFieldType.ComboBox
                ? (object)СomboBoxText
                : FieldType == DataGridFieldType.TextBox || FieldType == DataGridFieldType.TypeName ||
                  FieldType == DataGridFieldType.TypeMark
                    ? Value
                    : FieldType == DataGridFieldType.Material
                        ? MaterialValue.Id
                        : FieldType == DataGridFieldType.Measurable
                            ? DoubleValue
                            : (object)ImageValue.ImageTypeId;
        }
        
        public void UpdateComboValues(ElementId symbolId)
        {
            // Acts only on ComboBox rows: it resolves the symbol by id, then rebuilds the list and
            // combo text from its similar types.
            if (FieldType == DataGridFieldType.ComboBox)
            {
                var symbol = _doc.GetElement(symbolId) as Autodesk.Revit.DB.FamilySymbol;
                UpdateComboValues(symbol);
            }
        }

        /// <summary>
        /// Copies the row. Material and image values are cloned, but the ComboValues list and Doc
        /// are shared with the original. _oldDoubleValue, _isDouble and _isTempForCreation are
        /// not copied, and no event handlers are carried over.
        /// </summary>
        public EnvPlantingParameter Clone()
        {
            var p = new EnvPlantingParameter
            {
                _isInstanceParameter = IsInstanceParameter,
                _builtInParameter = BuiltInParameter,
                _comboValues = ComboValues,
                _doc = Doc,
                _doubleValue = DoubleValue,
                _dummyStringForThirdColumn = DummyStringForThirdColumn,
                _isEditableComboBox = EditableCombobox,
                _fieldType = FieldType,
                _id = Id,
                _isEnabledInUI = IsEnabledInUI,
                _isProject = IsProject,
                _isShared = IsShared,
                _isTypeName = IsTypeName,
                _isScaleFactor = IsScaleFactor,
                _isSymbolSize = IsSymbolSize,
                _materialValue = MaterialValue is null ? null : MaterialValue.Clone(),
                _imageValue = ImageValue is null ? null : ImageValue.Clone(),
                _name = Name,
                _oldComboBoxText = OldComboBoxText,
                _oldMaterialValue = OldMaterialValue is null ? null : OldMaterialValue.Clone(),
                _oldImageValue = OldImageValue is null ? null : OldImageValue.Clone(),
                _oldValue = OldValue,
                _parameterDataType = ParameterDataType,
                _parameterGroup = ParameterGroup,
                _parameterGroupName = ParameterGroupName,
                _isReadOnly = ReadOnlyParameter,
                _selectedComboValue = SelectedComboValue,
                _sharedGuid = SharedGuid,
                _comboBoxText = СomboBoxText,
                _wasModified = WasModified,
                _value = Value,
                _parameterOldConnectorUnitType = ParameterOldConnectorUnitType,
                _entityType = EnvParameterType,
            };
            return p;
        }

        #endregion

        #region Events

        private void OnPropertyChanged(string propertyName)
        {
            // Null-conditional invoke, so raising the event with no subscriber does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Fields

        public Document Doc
        {
            get => _doc;
            set => _doc = value;
        }

        public EnvUIMaterial OldMaterialValue
        {
            get => _oldMaterialValue;
            set => _oldMaterialValue = value;
        }

        public EnvAssociatedImage OldImageValue
        {
            get => _oldImageValue;
            set => _oldImageValue = value;
        }
        
        public string OldComboBoxText
        {
            get => _oldComboBoxText;
            set => _oldComboBoxText = value;
        }

        public double OldDoubleValue
        {
            get => _oldDoubleValue;
            set => _oldDoubleValue = value;
        }

        public bool IsShared
        {
            get => _isShared;
            set => _isShared = value;
        }

        public bool IsProject
        {
            get => _isProject;
            set => _isProject = value;
        }

        public bool IsTypeName
        {
            get => _isTypeName;
            set => _isTypeName = value;
        }

        public Guid SharedGuid
        {
            get => _sharedGuid;
            set => _sharedGuid = value;
        }

        public bool IsTempForCreation
        {
            get => _isTempForCreation;
            set => _isTempForCreation = value;
        }

        public bool IsSymbolSize
        {
            get => _isSymbolSize;
            set => _isSymbolSize = value;
        }

        public bool IsScaleFactor
        {
            get => _isScaleFactor;
            set => _isScaleFactor = value;
        }

        #endregion

        private bool ParameterPredicate(string x)
        {
            // Case-sensitive match against the current string value, used to find it in the combo
            // list.
            return x.Equals(_value);
        }

        private bool ParameterPredicate(Autodesk.Revit.DB.Parameter x)
        {
            // Matches Revit parameters by this row's Id; used to find the parameter on a type in
            // GetParameterWithValue.
            return x.Id.Equals(Id);
        }
    }
}
