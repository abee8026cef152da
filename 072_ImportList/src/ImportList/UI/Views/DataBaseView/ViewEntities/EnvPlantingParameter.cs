/*
 * Wraps one Revit parameter as a bindable data-grid row: each constructor reads the parameter's
 * definition, sets FieldType to choose the editor (material, image, type name, type mark, combo
 * box, measurable or plain text), and loads the current value. The setters for Value, DoubleValue,
 * СomboBoxText, MaterialValue and ImageValue share one wasModified flag, so only the first edit
 * after a reset stores the prior value in the matching Old property. GetParameterWithValue clears
 * that flag and pairs the row's value with the parameter of the same Id on a given symbol.
 * GetValue returns the same value without a symbol, and Clone copies the row field by field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using ImportList.Common;
using DataGridFieldType = ImportList.Common.DataGridFieldType;

namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public class EnvPlantingParameter : INotifyPropertyChanged
    {
        private bool isInstanceParameter;
        private bool hasEditableDoubleValue;
        private bool doubleValueInEditableMode;
        /// <summary>
        /// Set by the symbol constructor just before it assigns DoubleValue, so that loading the
        /// initial number does not count as an edit. The DoubleValue setter clears it on that first
        /// assignment.
        /// </summary>
        private bool isDoubleValue;
        /// <summary>
        /// One flag shared by all five value setters. Once any of them has run, the others no
        /// longer capture an old value until something sets WasModified back to false.
        /// </summary>
        private bool wasModified;
        private bool readOnlyParameter;
        private bool isEnabledInUI;
        private ElementId parameterId;
        private string parameterName;
        private string value;
        private double doubleValue;
        private BuiltInParameterGroup parameterGroup;
        private string parameterGroupName;
        private InternalUnitType parameterOldConnectorUnitType;
        private string dummyStringForThirdColumn;
        private DataGridFieldType fieldType;
        private bool editableCombobox;
        private List<string> comboValues;
        private string selectedComboValue;
        /// <summary>
        /// The first letter of this name and of СomboBoxText is Cyrillic, so code that refers to
        /// them must use exactly the same characters.
        /// </summary>
        private string сomboBoxText;
        private EnvUIMaterial materialValue;
        private EnvAssociatedImage imageValue;
        private EnvParameterType envParameterType = EnvParameterType.None;

        /// <summary>
        /// Builds the row from a symbol's Parameter and its value already read as a string or a
        /// double. Any other object type leaves both Value and DoubleValue unset. Only this
        /// constructor fills in a value, a material, an associated image and combo values from the
        /// document.
        /// </summary>
        public EnvPlantingParameter(FamilySymbol familySymbol, Parameter parameter, object value,
            bool isInstanceParameter = false)
        {
            Doc = familySymbol.Document;

            IsInstanceParameter = isInstanceParameter;
            // Only this constructor sets the kind to Instance or Symbol. Every other constructor
            // leaves it at None.
            EnvParameterType = isInstanceParameter
                ? EnvParameterType.Instance
                : EnvParameterType.Symbol;
            
            hasEditableDoubleValue = false;

            Id = parameter.Id;
            Name = parameter.Definition.Name;

            var clOldConnector = new clOldConnector(Doc);
            ParameterOldConnectorUnitType = clOldConnector.GetInternalUnitType(parameter.Definition);
            ParameterDataType = parameter.Definition.UnitType;
            ParameterType = parameter.Definition.ParameterType;
            ReadOnlyParameter = parameter.IsReadOnly;
            FieldType = DataGridFieldType.TextBox;

            // Only Length parameters whose name exactly equals one of the two labels are flagged.
            // Any other Length parameter keeps both flags false.
            var isMyTypeOfNames = ParameterType.Equals(ParameterType.Length);
            if (isMyTypeOfNames)
            {
                var isSymbolSize = string.Equals(Name, LabelStorage.SymbolSize);
                if (isSymbolSize)
                    IsSymbolSize = true;
                else
                {
                    var isScaleFactor = string.Equals(Name, LabelStorage.ScaleFactor);
                    if (isScaleFactor)
                        IsScaleFactor = true;
                }
            }

            // Writes the backing field instead of the Value setter, so the loaded text is neither
            // recorded as an edit nor raised as a change notification.
            if (value is string stringValue)
            {
                this.value = stringValue;
            }
            else if (value is double doubleValue)
            {
                isDoubleValue = true;
                // Goes through the setter, but because isDoubleValue is true here, wasModified
                // stays false and OldDoubleValue is not touched.
                DoubleValue = doubleValue;
            }

            // Only internal (built-in) definitions provide a BuiltInParameter. For other
            // definitions the property keeps its default, and the Text branch below compares that
            // default against WINDOW_TYPE_ID and SYMBOL_NAME_PARAM.
            if (parameter.Definition is InternalDefinition internalDefinition)
            {
                BuiltInParameter = internalDefinition.BuiltInParameter;
            }

            if (ParameterType.Equals(ParameterType.Material))
            {
                FieldType = DataGridFieldType.Material;
                // The material name reuses the string value loaded above. If the value passed in
                // was not a string, Name is left null.
                materialValue = new EnvUIMaterial
                {
                    Id = parameter.AsElementId(),
                    Name = Value
                };
            }
            else if (ParameterType.Equals(ParameterType.Image))
            {
                var isShared = parameter.IsShared;
                // A non-shared Image parameter gets no image object and keeps the TextBox field
                // type.
                if (isShared)
                {
                    SharedGuid = parameter.GUID;
                    
                    FieldType = DataGridFieldType.Image;
                    var isDefaultAssociatedImage = false;

                    if (parameter.AsElementId() != null)
                    {
                        var isAssociatedImage = !parameter.AsElementId()
                            .Equals(ElementId.InvalidElementId);
                        if (isAssociatedImage)
                        {
                            // A real image is attached only when the stored id resolves to an
                            // ImageType in this document. An invalid id, or an element of another
                            // kind, falls through to the empty EnvAssociatedImage below.
                            var imageType = Doc.GetElement(parameter.AsElementId()) as ImageType;

                            var noToFindLocalImageType = imageType != null;
                            if (noToFindLocalImageType)
                            {
                                isDefaultAssociatedImage = true;
                                imageValue = new EnvAssociatedImage(imageType);
                            }
                        }
                    }

                    if (!isDefaultAssociatedImage)
                    {
                        imageValue = new EnvAssociatedImage();
                    }
                }
            }
            else if (ParameterType.Equals(ParameterType.Text)
                     || ParameterType.Equals(ParameterType.MultilineText))
            {
                var isParameterNameRequired = !BuiltInParameter
                    .Equals(BuiltInParameter.WINDOW_TYPE_ID);

                if (isParameterNameRequired)
                {
                    var isTypeName = BuiltInParameter.Equals(BuiltInParameter.SYMBOL_NAME_PARAM);
                    if (isTypeName)
                    {
                        FieldType = DataGridFieldType.TypeName;
                        IsTypeName = true;
                        // The type name row is made editable even when Revit reports the parameter
                        // as read-only.
                        ReadOnlyParameter = false;
                    }
                    else
                    {
                        ComboValues = new List<string>();
                        FieldType = DataGridFieldType.ComboBox;
                        EditableCombobox = true;

                        // Must run after Id and BuiltInParameter are set, because
                        // ParseValuesIntoComboBox uses them to find the same parameter on each
                        // similar type. It must also run after the value is loaded, since that
                        // value becomes the selected combo text.
                        ParseValuesIntoComboBox(familySymbol);
                    }
                }
                else
                {
                    FieldType = DataGridFieldType.TypeMark;
                }
            }
            else if (CommonUtils.IsMeasurableSpec(ParameterDataType))
            {
                FieldType = DataGridFieldType.Measurable;
                // For a writable measurable parameter, these two flags record that its number can
                // be edited.
                if (!ReadOnlyParameter)
                {
                    hasEditableDoubleValue = true;
                    doubleValueInEditableMode = true;
                }
            }

            ParameterGroup = parameter.Definition.ParameterGroup;
            ParameterGroupName = LabelUtils.GetLabelFor(ParameterGroup);
        }

        /// <summary>
        /// Builds a row from a family-level parameter without reading any value. Material rows get
        /// no MaterialValue here, and combo rows start with an empty ComboValues list that is not
        /// filled from similar types.
        /// </summary>
        public EnvPlantingParameter(Document doc, FamilyParameter parameter)
        {
            Doc = doc;

            var clOldConnector = new clOldConnector(doc);
            Id = parameter.Id;
            Name = parameter.Definition.Name;
            ParameterOldConnectorUnitType = clOldConnector.GetInternalUnitType(parameter.Definition);
            ParameterDataType = parameter.Definition.UnitType;
            ParameterType = parameter.Definition.ParameterType;
            ReadOnlyParameter = parameter.IsReadOnly;
            FieldType = DataGridFieldType.TextBox;

            if (parameter.Definition is InternalDefinition internalDefinition)
            {
                BuiltInParameter = internalDefinition.BuiltInParameter;
            }

            if (ParameterType.Equals(ParameterType.Material))
            {
                FieldType = DataGridFieldType.Material;
            }
            else if (ParameterType.Equals(ParameterType.Image))
            {
                imageValue = new EnvAssociatedImage();
                FieldType = DataGridFieldType.Image;
            }
            else if (ParameterType.Equals(ParameterType.Text)
                     || ParameterType.Equals(ParameterType.MultilineText))
            {
                var isParameterNameRequired = !BuiltInParameter
                    .Equals(BuiltInParameter.WINDOW_TYPE_ID);

                if (isParameterNameRequired)
                {
                    var isTypeName = BuiltInParameter.Equals(BuiltInParameter.SYMBOL_NAME_PARAM);
                    if (isTypeName)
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
            else if (CommonUtils.IsMeasurableSpec(ParameterDataType))
            {
                FieldType = DataGridFieldType.Measurable;
            }

            ParameterGroup = parameter.Definition.ParameterGroup;
            ParameterGroupName = LabelUtils.GetLabelFor(ParameterGroup);
        }

        /// <summary>
        /// Builds a row from a project or shared parameter element, without values or instance/type
        /// information. BuiltInParameter is never assigned here, so the Text branch tests its
        /// default value.
        /// </summary>
        public EnvPlantingParameter(Document doc, ParameterElement parameter)
        {
            Doc = doc;

            Id = parameter.Id;
            Name = parameter.Name;

            var clOldConnector = new clOldConnector(doc);
            ParameterOldConnectorUnitType =
                clOldConnector.GetInternalUnitType(parameter.GetDefinition());
            ParameterDataType = parameter.GetDefinition().UnitType;
            ParameterType = parameter.GetDefinition().ParameterType;
            FieldType = DataGridFieldType.TextBox;

            if (ParameterType.Equals(ParameterType.Material))
                FieldType = DataGridFieldType.Material;
            else if (ParameterType.Equals(ParameterType.Image))
            {
                // An Image parameter becomes an image row only when it is shared. A project image
                // parameter keeps the TextBox field type.
                var isSharedParameter = parameter is SharedParameterElement;
                if (isSharedParameter)
                {
                    imageValue = new EnvAssociatedImage();
                    FieldType = DataGridFieldType.Image;
                }
            }
            else if (ParameterType.Equals(ParameterType.Text)
                     || ParameterType.Equals(ParameterType.MultilineText))
            {
                var isParameterNameRequired = !BuiltInParameter
                    .Equals(BuiltInParameter.WINDOW_TYPE_ID);

                if (isParameterNameRequired)
                {
                    var isTypeName = BuiltInParameter.Equals(BuiltInParameter.SYMBOL_NAME_PARAM);
                    if (isTypeName)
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
            else if (CommonUtils.IsMeasurableSpec(ParameterDataType))
            {
                FieldType = DataGridFieldType.Measurable;
            }

            ParameterGroup = parameter.GetDefinition().ParameterGroup;
            ParameterGroupName = LabelUtils.GetLabelFor(ParameterGroup);

            // Exactly one of IsShared and IsProject ends up true, depending on whether the element
            // is a SharedParameterElement.
            if (parameter is SharedParameterElement sharedParameter)
            {
                IsShared = true;
                SharedGuid = sharedParameter.GuidValue;
            }
            else
                IsProject = true;
        }

        /// <summary>
        /// Constructor to define a temp type name in a temp symbol.
        /// </summary>
        public EnvPlantingParameter(Document doc, string parameterName, bool isTypeName)
        {
            Doc = doc;
            Name = parameterName;
            IsTypeName = isTypeName;

            // When isTypeName is false, only Doc, Name and IsTypeName are set. Id, field type and
            // data types keep their defaults.
            if (isTypeName)
            {
                BuiltInParameter = BuiltInParameter.SYMBOL_NAME_PARAM;
                // The Id is built from the built-in enum, so Is() can later match the symbol's
                // real type name parameter.
                Id = new ElementId(BuiltInParameter.SYMBOL_NAME_PARAM);
                FieldType = DataGridFieldType.TypeName;
                ReadOnlyParameter = false;
                ParameterDataType = UnitType.UT_Number;
                ParameterType = ParameterType.Text;
            }
        }

        /// <summary>
        /// Constructor to define a temp parameter in a temp symbol.
        /// </summary>
        public EnvPlantingParameter(Document doc, string parameterName, TempParameterMode tempParameterMode)
        {
            IsTempForCreation = true;
            Doc = doc;
            Name = parameterName;

            if (tempParameterMode.Equals(TempParameterMode.Image))
            {
                imageValue = new EnvAssociatedImage();
                // Each temporary image parameter gets a new GUID, so two rows made this way never
                // share a shared-parameter identity.
                SharedGuid = Guid.NewGuid();
                IsShared = true;

                FieldType = DataGridFieldType.Image;
                ParameterDataType = UnitType.UT_Number;
                ParameterType = ParameterType.Image;
                ParameterGroup = BuiltInParameterGroup.PG_IMAGES;
                ParameterGroupName = LabelUtils.GetLabelFor(ParameterGroup);
            }
            else if (tempParameterMode.Equals(TempParameterMode.SymbolSize))
            {
                IsSymbolSize = true;

                FieldType = DataGridFieldType.Measurable;
                ParameterOldConnectorUnitType = InternalUnitType.MISSING_SPEC;
                ParameterDataType = UnitType.UT_Length;
                ParameterType = ParameterType.Length;
                ParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                ParameterGroupName = LabelUtils.GetLabelFor(ParameterGroup);
            }
            else if (tempParameterMode.Equals(TempParameterMode.ScaleFactor))
            {
                IsScaleFactor = true;
                // Unlike the symbol size row, the scale factor row is read-only and sits in the
                // INVALID group.
                ReadOnlyParameter = true;

                FieldType = DataGridFieldType.Measurable;
                ParameterOldConnectorUnitType = InternalUnitType.MISSING_SPEC;
                ParameterDataType = UnitType.UT_Length;
                ParameterType = ParameterType.Length;
                ParameterGroup = BuiltInParameterGroup.INVALID;
                ParameterGroupName = LabelUtils.GetLabelFor(ParameterGroup);
            }
        }

        /// <summary>
        /// Leaves every field at its default. Clone fills the fields afterwards.
        /// </summary>
        public EnvPlantingParameter()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsInstanceParameter
        {
            get => isInstanceParameter;
            set
            {
                isInstanceParameter = value;
                OnPropertyChanged(nameof(IsInstanceParameter));
            }
        }

        public bool IsEnabledInUI
        {
            get => isEnabledInUI;
            set
            {
                isEnabledInUI = value;
                OnPropertyChanged(nameof(IsEnabledInUI));
            }
        }

        public bool ReadOnlyParameter
        {
            get => readOnlyParameter;
            set
            {
                readOnlyParameter = value;
                OnPropertyChanged(nameof(ReadOnlyParameter));
            }
        }

        /// <summary>
        /// (Revit API)
        /// </summary>
        public ElementId Id
        {
            get => parameterId;
            set
            {
                parameterId = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// (Revit API)
        /// </summary>
        public string Name
        {
            get => parameterName;
            set
            {
                parameterName = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// (Revit API)
        /// </summary>
        public string Value
        {
            // The first edit after a reset stores the previous text in OldValue, and later edits
            // keep it. For example: "A" set to "B" gives OldValue "A"; setting "C" next leaves
            // OldValue at "A" until WasModified is cleared.
            get => value;
            set
            {
                if (wasModified== false)
                    OldValue = this.value;

                this.value = value;
                wasModified = true;
                OnPropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// (Revit API)
        /// </summary>
        public double DoubleValue
        {
            get => doubleValue;
            set
            {
                // The first assignment after the symbol constructor sets isDoubleValue only clears
                // that flag. Every later assignment is an edit, and the first such edit stores the
                // previous number in OldDoubleValue.
                if (isDoubleValue == false)
                {
                    if (wasModified == false)
                        OldDoubleValue = this.doubleValue;

                    wasModified = true;
                }
                else
                    isDoubleValue = false;

                doubleValue = value;
                OnPropertyChanged(nameof(DoubleValue));
            }
        }

        /// <summary>
        /// Parameter grouping (corresponds to the column 'Group parameters under' in Revit UI).
        /// </summary>
        public BuiltInParameterGroup ParameterGroup
        {
            get => parameterGroup;
            set
            {
                parameterGroup = value;
                OnPropertyChanged(nameof(ParameterGroup));
            }
        }

        public string ParameterGroupName
        {
            get => parameterGroupName;
            set
            {
                parameterGroupName = value;
                OnPropertyChanged(nameof(ParameterGroupName));
            }
        }

        public string DummyStringForThirdColumn => dummyStringForThirdColumn;

        public DataGridFieldType FieldType
        {
            get => fieldType;
            set
            {
                fieldType = value;
                OnPropertyChanged(nameof(FieldType));
            }
        }

        public bool EditableCombobox
        {
            get => editableCombobox;
            set
            {
                editableCombobox = value;
                OnPropertyChanged(nameof(EditableCombobox));
            }
        }

        public List<string> ComboValues
        {
            get => comboValues;
            set
            {
                comboValues = value;
                OnPropertyChanged(nameof(ComboValues));
            }
        }

        public string SelectedComboValue
        {
            get => selectedComboValue;
            set
            {
                selectedComboValue = value;
                OnPropertyChanged(nameof(SelectedComboValue));
            }
        }

        /// <summary>
        /// Changing the combo text stores SelectedComboValue as OldComboBoxText, not the previous
        /// combo text, and marks the row modified. The parsing methods write the backing field
        /// directly, so they bypass this setter.
        /// </summary>
        public string СomboBoxText
        {
            get => сomboBoxText;
            set
            {
                if (wasModified == false)
                    OldComboBoxText = selectedComboValue;

                сomboBoxText = value;
                wasModified = true;
                OnPropertyChanged(nameof(СomboBoxText));
            }
        }

        /// <summary>
        /// Captures the previous material object only if no other value on this row has been edited
        /// since the last reset.
        /// </summary>
        public EnvUIMaterial MaterialValue
        {
            get => materialValue;
            set
            {
                if (wasModified == false)
                    OldMaterialValue = materialValue; 

                materialValue = value;
                wasModified = true;
                OnPropertyChanged(nameof(MaterialValue));
            }
        }

        public EnvAssociatedImage ImageValue
        {
            get => imageValue;
            set
            {
                if (wasModified == false)
                    OldImageValue = imageValue;

                imageValue = value;
                wasModified = true;
                // The notification is raised with the property name, so bindings to ImageValue
                // are told of the change by this call.
                OnPropertyChanged(nameof(ImageValue));
            }
        }

        public InternalUnitType ParameterOldConnectorUnitType
        {
            get => parameterOldConnectorUnitType;
            set
            {
                parameterOldConnectorUnitType = value;
                OnPropertyChanged(nameof(ParameterOldConnectorUnitType));
            }
        }

        public Document Doc { get; set; }

        /// <summary>
        /// Setting this raises no PropertyChanged. Setting it to false lets the next edit capture
        /// fresh Old values.
        /// </summary>
        public bool WasModified
        {
            get => wasModified;
            set => wasModified = value;
        }

        public EnvUIMaterial OldMaterialValue { get; set; }

        public EnvAssociatedImage OldImageValue { get; set; }

        public string OldComboBoxText { get; set; }

        public string OldValue { get; set; }

        public double OldDoubleValue { get; set; }

        public UnitType ParameterDataType { get; set; }

        public ParameterType ParameterType { get; set; }

        public bool IsShared { get; set; }

        public bool IsProject { get; set; }

        public bool IsTypeName { get; set; }

        public Guid SharedGuid { get; set; }

        public bool IsTempForCreation { get; set; }

        public bool IsSymbolSize { get; set; }

        public bool IsScaleFactor { get; set; }

        public BuiltInParameter BuiltInParameter { get; set; }

        public EnvParameterType EnvParameterType
        {
            get => envParameterType;
            set
            {
                envParameterType = value;
                OnPropertyChanged(nameof(EnvParameterType));
            }
        }

        /// <summary>
        /// Reads this parameter on every type returned by GetSimilarTypes and keeps the non-empty
        /// strings. When BuiltInParameter is INVALID, the parameter is matched by Id; otherwise it
        /// is looked up with get_Parameter. A missing parameter or a null string counts as empty
        /// and is skipped. comboValues is written directly, so no ComboValues notification is
        /// raised.
        /// </summary>
        private void ParseValuesIntoComboBox(FamilySymbol symbol)
        {
            var similarTypeIds = symbol.GetSimilarTypes().ToList();
            var similarTypes = similarTypeIds.Select(symbol.Document.GetElement).ToList();

            comboValues = new List<string>();
            foreach (var item in similarTypes)
            {
                var paramValue = BuiltInParameter.Equals(BuiltInParameter.INVALID)
                    ? item.Parameters.Cast<Parameter>().Where(s => s.Id.Equals(Id)).FirstOrDefault()?.AsString() ??
                      string.Empty
                    : item.get_Parameter(BuiltInParameter)?.AsString() ?? string.Empty;
                if (paramValue != string.Empty)
                    comboValues.Add(paramValue);
            }

            // Removes duplicates and keeps the order in which each value first appears. For
            // example, "A", "B", "A" becomes "A", "B".
            comboValues = comboValues
                .GroupBy(s => s)
                .Select(s => s.First())
                .ToList();

            // Runs last so that the loaded Value is matched against, or added to, the deduplicated
            // list.
            InitComboBoxSearchInitValues();
        }

        /// <summary>
        /// Осуществляет поиск в списке ComboValues значения value. Если найдено - выбирает найденное. Если не найдено - добавляет новое в ComboValues и выбирает его.
        /// </summary>
        private void InitComboBoxSearchInitValues()
        {
            var isFound = false;
            // The exact-match search below runs only when the ListHelper.ft check on comboValues
            // passes.
            var isAnyValue = ListHelper.ft(comboValues);
            if (isAnyValue)
            {
                var foundValues = comboValues
                    .Where(s => s.Equals(Value))
                    .ToList();

                var hasAnyComboValue = ListHelper.ft(foundValues);
                if (hasAnyComboValue)
                {
                    // Writes the backing field, so the preset text raises no notification and does
                    // not mark the row modified.
                    сomboBoxText = foundValues.First();
                    isFound = true;
                }
            }

            var notFound = !isFound;
            if (notFound)
            {
                // For example, with list "A", "B" and Value "C", the list becomes "A", "B", "C"
                // and the text is "C".
                comboValues.Add(Value);
                сomboBoxText = Value;
            }
        }

        /// <returns>(Parameter (symbol param), value)</returns>
        public (Parameter, object) GetParameterWithValue(ElementId symbolId)
        {
            // Returned as (null, null) when the symbol has no parameter with this Id, or when
            // FieldType matches none of the cases below.
            var parameterWithValue = (parameter: null as Autodesk.Revit.DB.Parameter, value: null as object);

            // Clears the edit flag before reading, so edits made after this call record new Old
            // values.
            WasModified = false;

            var symbol = Doc.GetElement(symbolId) as FamilySymbol;
            // The match uses Is(), which compares element ids, so it finds built-in, shared and
            // project parameters alike.
            var param = symbol.Parameters.Cast<Autodesk.Revit.DB.Parameter>().Where(Is).FirstOrDefault();

            var isParameterExist = param != null;
            if (isParameterExist)
            {
                var isComboBoxParameter = FieldType == DataGridFieldType.ComboBox;
                if (isComboBoxParameter)
                {
                    // Combo rows return the typed text, not SelectedComboValue.
                    return (param, СomboBoxText);
                }

                var isStringParameter = (FieldType == DataGridFieldType.TextBox) ||
                                        FieldType == DataGridFieldType.TypeName ||
                                        FieldType == DataGridFieldType.TypeMark;
                if (isStringParameter)
                {
                    return (param, Value);
                }

                var isMaterialParameter = FieldType == DataGridFieldType.Material;
                if (isMaterialParameter)
                {
                    // Returns the material's ElementId, not the material object.
                    return (param, MaterialValue.Id);
                }

                var isImageParameter = FieldType == DataGridFieldType.Image;
                if (isImageParameter)
                {
                    // Image rows go through EnvParameterHelper.EnsureImageType, and the id it
                    // returns is paired with the parameter.
                    var imageTypeId = EnvParameterHelper.EnsureImageType(Doc, this);
                    return (param, imageTypeId);
                }

                var isMeasurableParameter = FieldType == DataGridFieldType.Measurable;
                if (isMeasurableParameter)
                {
                    return (param, DoubleValue);
                }
            }

            return parameterWithValue;
        }

        /// <summary>
        /// Follows the same field-type order as GetParameterWithValue, but needs no symbol and does
        /// not reset WasModified.
        /// </summary>
        public object GetValue()
        {
            var isComboBoxParameter = FieldType == DataGridFieldType.ComboBox;
            if (isComboBoxParameter)
            {
                return СomboBoxText;
            }

            var isStringParameter = (FieldType == DataGridFieldType.TextBox) ||
                                    FieldType == DataGridFieldType.TypeName ||
                                    FieldType == DataGridFieldType.TypeMark;
            if (isStringParameter)
            {
                return Value;
            }

            var isMaterialParameter = FieldType == DataGridFieldType.Material;
            if (isMaterialParameter)
            {
                return MaterialValue.Id;
            }

            var isMeasurableParameter = FieldType == DataGridFieldType.Measurable;
            if (isMeasurableParameter)
                return DoubleValue;

            // Any field type not matched above, including Image, falls through to the image's id.
            // Unlike GetParameterWithValue, this does not call EnsureImageType.
            return ImageValue.ImageTypeId;
        }

        /// <param name="symbolId"> Identifier of already created symbol. </param>
        public void UpdateComboValues(ElementId symbolId)
        {
            // Rows of any other field type ignore the call. For a combo row, the list is rebuilt
            // from the similar types of the given symbol, and the current Value is selected again.
            var isComboBoxParameter = FieldType == DataGridFieldType.ComboBox;
            if (isComboBoxParameter)
            {
                var symbol = Doc.GetElement(symbolId) as FamilySymbol;
                ParseValuesIntoComboBox(symbol);
            }
        }

        /// <summary>
        /// Assigns backing fields directly, so building the clone raises no notifications and
        /// captures no Old values. Material and image values are copied through their own Clone
        /// methods, but the ComboValues list reference is shared with this row. isDoubleValue and
        /// the two editable-double flags are not copied, so the clone's first DoubleValue
        /// assignment counts as an edit.
        /// </summary>
        public EnvPlantingParameter Clone()
        {
            var cloneParam = new EnvPlantingParameter
            {
                isInstanceParameter = IsInstanceParameter,
                BuiltInParameter = BuiltInParameter,
                comboValues = ComboValues,
                Doc = Doc,
                doubleValue = DoubleValue,
                dummyStringForThirdColumn = DummyStringForThirdColumn,
                editableCombobox = EditableCombobox,
                fieldType = FieldType,
                parameterId = Id,
                isEnabledInUI = IsEnabledInUI,
                IsProject = IsProject,
                IsShared = IsShared,
                IsTypeName = IsTypeName,
                IsScaleFactor = IsScaleFactor,
                IsSymbolSize = IsSymbolSize,
                IsTempForCreation = IsTempForCreation,
                ParameterType = ParameterType,
                parameterOldConnectorUnitType = ParameterOldConnectorUnitType,
                OldDoubleValue = OldDoubleValue,
                envParameterType = EnvParameterType,
                materialValue = MaterialValue?.Clone(),
                imageValue = ImageValue?.Clone(),
                parameterName = Name,
                OldComboBoxText = OldComboBoxText,
                OldMaterialValue = OldMaterialValue?.Clone(),
                OldImageValue = OldImageValue?.Clone(),
                OldValue = OldValue,
                ParameterDataType = ParameterDataType,
                parameterGroup = ParameterGroup,
                parameterGroupName = ParameterGroupName,
                readOnlyParameter = ReadOnlyParameter,
                selectedComboValue = SelectedComboValue,
                SharedGuid = SharedGuid,
                сomboBoxText = СomboBoxText,
                wasModified = WasModified,
                value = Value
            };

            return cloneParam;
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Raises nothing when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Used as the Where predicate in GetParameterWithValue to find the parameter whose Id
        /// equals this row's Id.
        /// </summary>
        private bool Is(Autodesk.Revit.DB.Parameter parameter) => parameter.Id.Equals(Id);
    }
}
