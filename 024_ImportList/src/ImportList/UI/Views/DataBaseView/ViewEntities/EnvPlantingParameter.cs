/*
 * Wraps one Revit parameter as a bindable data-grid row. Each constructor reads a family type
 * parameter, a family parameter, a parameter element, or just a name or mode for a row still to be
 * created, and picks a DataGridFieldType from the parameter's data type and built-in identity.
 * Setters raise PropertyChanged. The value setters record the pre-edit value once per edit session
 * in the old* fields, tracked by a single modified flag that all value kinds share.
 * GetParameterWithValue and GetValue later read the edited value back in the form its field type
 * needs, and GetParameterWithValue also resets the modified flag. Combo rows take their choices
 * from the same parameter on the symbol's similar types.
 */
using Autodesk.Revit.DB;
using ImportList.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public class EnvPlantingParameter : INotifyPropertyChanged
    {
        /// <summary>
        /// Built-in parameter identities compared against the definition's built-in parameter, so
        /// that text rows for Type Mark and Type Name get their own field types.
        /// </summary>
        private const BuiltInParameter TypeMarkBuiltInParameter = (BuiltInParameter)(-1001405);
        private const BuiltInParameter TypeNameBuiltInParameter = (BuiltInParameter)(-1002001);

        /// <summary>
        /// The value argument arrives already extracted: a string fills Value's backing field, a
        /// double fills DoubleValue, and anything else leaves both at their defaults.
        /// isInstanceParameter also sets EnvParameterType to Instance or Type.
        /// </summary>
        public EnvPlantingParameter(FamilySymbol familySymbol, Parameter parameter, object value,
            bool isInstanceParameter = false)
        {
            doc = familySymbol.Document;
            IsInstanceParameter = isInstanceParameter;
            EnvParameterType = isInstanceParameter ? EnvParameterType.Instance : EnvParameterType.Type;

            var clOldConnector = new clOldConnector(doc);

            isParameterToFiltering = false;
            paramId = parameter.Id;

            paramName = parameter.Definition.Name;
            ParameterOldConnectorUnitType = clOldConnector.GetInternalUnitType(parameter.Definition);

            parameterDataType = parameter.Definition.GetDataType();
            readOnlyParameter = parameter.IsReadOnly;

            fieldType = DataGridFieldType.TextBox;

            // Only length parameters named exactly "Высота" or "Ширина" are flagged, and the two
            // flags exclude each other. Any other name or data type sets neither flag.
            if (parameterDataType.NameEquals(SpecTypeId.Length))
            {
                if (string.Equals(paramName, "Высота"))
                {
                    IsSymbolSize = true;
                }
                else if (string.Equals(paramName, "Ширина"))
                {
                    IsScaleFactor = true;
                }
            }

            if (value is string parameterValue)
            {
                paramValue = parameterValue;
            }
            else if (value is double parameterDouble)
            {
                // isDoubleTemp makes the DoubleValue setter treat this first assignment as
                // loading, not editing. The setter clears the flag instead of setting WasModified
                // or storing OldDoubleValue.
                isDoubleTemp = true;
                DoubleValue = parameterDouble;
            }

            // builtInParameter must be set here, before the text branch below tests it and before
            // SetComboValues uses it to choose its lookup.
            if (parameter.Definition is InternalDefinition internalDefinition)
            {
                builtInParameter = internalDefinition.BuiltInParameter;
            }

            if (parameterDataType.NameEquals(SpecTypeId.Reference.Material))
            {
                fieldType = DataGridFieldType.Material;
                // Material rows pair the element id read from the parameter with the display name
                // passed in as value, so the name is only filled when the value was given as a
                // string.
                materialValue = new EnvUIMaterial
                {
                    Id = parameter.AsElementId(),
                    Name = paramValue
                };
            }
            else if (parameterDataType.NameEquals(SpecTypeId.Reference.Image))
            {
                // Only shared image parameters become Image rows. A non-shared image parameter
                // stays a TextBox with no image value.
                if (parameter.IsShared)
                {
                    SharedGuid = parameter.GUID;
                    IsShared = true;
                    fieldType = DataGridFieldType.Image;
                    var isCreatedImage = false;

                    // The image is built from the referenced ImageType only when the id is
                    // non-null, valid and resolves to an ImageType. Otherwise an empty
                    // EnvAssociatedImage is used, so a shared image row never ends up with a null
                    // imageValue.
                    if (!Equals(parameter.AsElementId(), null))
                    {
                        if (!parameter.AsElementId().Equals(ElementId.InvalidElementId))
                        {
                            if (doc.GetElement(parameter.AsElementId()) is ImageType imageTypeFromParameter)
                            {
                                isCreatedImage = true;
                                imageValue = new EnvAssociatedImage(imageTypeFromParameter);
                            }
                        }
                    }
                    if (!isCreatedImage)
                    {
                        imageValue = new EnvAssociatedImage();
                    }

                }
            }
            else if (parameterDataType.NameEquals(SpecTypeId.String.Text))
            {
                // Text parameters split three ways by built-in identity: TypeMark gives a TypeMark
                // row, TypeName gives an editable TypeName row, and any other text parameter gives
                // an editable combo filled from the similar types.
                if (!builtInParameter.Equals(TypeMarkBuiltInParameter))
                {
                    if (builtInParameter.Equals(TypeNameBuiltInParameter))
                    {
                        fieldType = DataGridFieldType.TypeName;
                        IsTypeName = true;
                        // Type Name rows are forced editable even when the Revit parameter reports
                        // read-only.
                        readOnlyParameter = false;
                    }
                    else
                    {
                        comboValues = new List<string>();
                        fieldType = DataGridFieldType.ComboBox;

                        // SetComboValues must run after paramValue was assigned above, because it
                        // selects or appends that current value.
                        SetComboValues(familySymbol);

                        editableCombobox = true;
                    }
                }
                else
                {
                    fieldType = DataGridFieldType.TypeMark;
                }
            }
            else if (UnitUtils.IsMeasurableSpec(parameterDataType))
            {
                fieldType = DataGridFieldType.Measurable;

                if (!readOnlyParameter)
                {
                    isParameterToFiltering = true;
                    isParameterOldConnector = true;
                }
            }

            parameterGroup = parameter.Definition.GetGroupTypeId();
            parameterGroupName = LabelUtils.GetLabelForGroup(parameterGroup);
        }

        /// <summary>
        /// This family-editor variant reads no shared image ids, detects no Type Name and fills no
        /// combo values from types. A text parameter other than the TypeMark identity gets an empty
        /// editable combo list, while a TypeMark text parameter stays a TextBox. The instance or
        /// type kind is not set, so EnvParameterType stays None.
        /// </summary>
        public EnvPlantingParameter(Document doc, FamilyParameter parameter)
        {
            this.doc = doc;

            var clOldConnector1 = new clOldConnector(doc);

            paramId = parameter.Id;

            paramName = parameter.Definition.Name;
            ParameterOldConnectorUnitType = clOldConnector1.GetInternalUnitType(parameter.Definition);

            parameterDataType = parameter.Definition.GetDataType();
            readOnlyParameter = parameter.IsReadOnly;

            fieldType = DataGridFieldType.TextBox;

            if (parameter.Definition is InternalDefinition internalDefinition)
            {
                builtInParameter = internalDefinition.BuiltInParameter;
            }

            if (parameterDataType.NameEquals(SpecTypeId.Reference.Material))
            {
                fieldType = DataGridFieldType.Material;
            }
            else if (parameterDataType.NameEquals(SpecTypeId.Reference.Image))
            {
                // Image rows built here always get an empty image, whether or not the parameter is
                // shared.
                imageValue = new EnvAssociatedImage();
                fieldType = DataGridFieldType.Image;
            }
            else if (parameterDataType.NameEquals(SpecTypeId.String.Text))
            {
                if (!builtInParameter.Equals(TypeMarkBuiltInParameter))
                {
                    comboValues = new List<string>();
                    fieldType = DataGridFieldType.ComboBox;

                    editableCombobox = true;
                }
            }
            else if (UnitUtils.IsMeasurableSpec(parameterDataType))
            {
                fieldType = DataGridFieldType.Measurable;
            }

            parameterGroup = parameter.Definition.GetGroupTypeId();
            parameterGroupName = LabelUtils.GetLabelForGroup(parameterGroup);
        }

        /// <summary>
        /// Builds a row from a parameter element; builtInParameter is taken from the element's
        /// definition before the Type Mark and Type Name tests.
        /// </summary>
        public EnvPlantingParameter(Document doc, ParameterElement parameter)
        {
            this.doc = doc;

            paramId = parameter.Id;
            paramName = parameter.Name;

            var clOldConnector1 = new clOldConnector(doc);
            ParameterOldConnectorUnitType = clOldConnector1.GetInternalUnitType(parameter.GetDefinition());

            parameterDataType = parameter.GetDefinition().GetDataType();
            builtInParameter = parameter.GetDefinition().BuiltInParameter;
            
            fieldType = DataGridFieldType.TextBox;

            if (parameterDataType.NameEquals(SpecTypeId.Reference.Material))
            {
                fieldType = DataGridFieldType.Material;
            }
            else if (parameterDataType.NameEquals(SpecTypeId.Reference.Image))
            {
                // Only shared parameter elements become Image rows; project image parameters stay
                // TextBox.
                if (parameter is SharedParameterElement _)
                {
                    imageValue = new EnvAssociatedImage();
                    fieldType = DataGridFieldType.Image;
                }
            }
            else if (parameterDataType.NameEquals(SpecTypeId.String.Text))
            {
                if (!builtInParameter.Equals(TypeMarkBuiltInParameter))
                {
                    if (builtInParameter.Equals(TypeNameBuiltInParameter))
                    {
                        fieldType = DataGridFieldType.TypeName;
                        IsTypeName = true;
                    }
                    else
                    {
                        comboValues = new List<string>();
                        fieldType = DataGridFieldType.ComboBox;

                        editableCombobox = true;
                    }
                }
                else
                {
                    fieldType = DataGridFieldType.TypeMark;
                }
            }
            else if (UnitUtils.IsMeasurableSpec(parameterDataType))
            {
                fieldType = DataGridFieldType.Measurable;
            }

            parameterGroup = parameter.GetDefinition().GetGroupTypeId();
            parameterGroupName = LabelUtils.GetLabelForGroup(parameterGroup);

            // Each element is marked either shared, together with its GUID, or project.
            if (parameter is SharedParameterElement sharedParam)
            {
                IsShared = true;
                SharedGuid = sharedParam.GuidValue;
            }
            else
            {
                IsProject = true;
            }
        }

        /// <summary>
        /// Builds a row from a name only. When isTypeName is true it becomes an editable TypeName
        /// row whose id is made from the TypeName built-in identity; otherwise only the document,
        /// the name and the flag are set.
        /// </summary>
        public EnvPlantingParameter(Document doc, string parameterName, bool isTypeName)
        {
            this.doc = doc;
            paramName = parameterName;
            IsTypeName = isTypeName;

            if (isTypeName)
            {
                builtInParameter = TypeNameBuiltInParameter;
                paramId = new ElementId(TypeNameBuiltInParameter);
                fieldType = DataGridFieldType.TypeName;
                readOnlyParameter = false;
                parameterDataType = SpecTypeId.String.Text;
            }
        }

        /// <summary>
        /// Builds a placeholder row, marked IsTempForCreation, for a parameter that is still to be
        /// created. Only the Image, SymbolSize and ScaleFactor modes set a field type and a data
        /// type.
        /// </summary>
        public EnvPlantingParameter(Document doc, string parameterName, TempParameterMode tempParameterMode)
        {
            IsTempForCreation = true;
            this.doc = doc;
            paramName = parameterName;

            if (tempParameterMode.Equals(TempParameterMode.Image))
            {
                imageValue = new EnvAssociatedImage();
                // Each temporary image row draws its own new GUID, so separate calls never share
                // an identity.
                SharedGuid = Guid.NewGuid();
                IsShared = true;
                fieldType = DataGridFieldType.Image;
                parameterDataType = SpecTypeId.Reference.Image;

                var forgeType = GroupTypeId.Graphics;
                parameterGroup = forgeType;
                parameterGroupName = LabelUtils.GetLabelForGroup(forgeType);
            }
            else if (tempParameterMode.Equals(TempParameterMode.SymbolSize))
            {
                IsSymbolSize = true;
                fieldType = DataGridFieldType.Measurable;
                ParameterOldConnectorUnitType = default(InternalUnitType);
                parameterDataType = SpecTypeId.Length;

                var forgeType = GroupTypeId.Geometry;
                parameterGroup = forgeType;
                parameterGroupName = LabelUtils.GetLabelForGroup(forgeType);
            }
            else if (tempParameterMode.Equals(TempParameterMode.ScaleFactor))
            {
                IsScaleFactor = true;
                // ScaleFactor rows are read-only, unlike SymbolSize rows, though both are
                // length-measurable.
                readOnlyParameter = true;
                fieldType = DataGridFieldType.Measurable;
                ParameterOldConnectorUnitType = default(InternalUnitType);
                parameterDataType = SpecTypeId.Length;

                var forgeType = new ForgeTypeId(string.Empty);
                parameterGroup = forgeType;
                parameterGroupName = LabelUtils.GetLabelForGroup(forgeType);
            }

        }

        /// <summary>
        /// Parameterless constructor used by Clone, which then fills the backing fields directly.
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
                OnPropertyChanged("IsInstanceParameter");
            }
        }

        public bool IsEnabledInUI
        {
            get => isEnabledInUI;
            set
            {
                isEnabledInUI = value;
                OnPropertyChanged("IsEnabledInUI");
            }
        }

        public bool ReadOnlyParameter
        {
            get => readOnlyParameter;
            set
            {
                readOnlyParameter = value;
                OnPropertyChanged("ReadOnlyParameter");
            }
        }

        public ElementId Id
        {
            get => paramId;
            set
            {
                paramId = value;
                OnPropertyChanged("Id");
            }
        }

        public string Name
        {
            get => paramName;
            set
            {
                paramName = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// The pre-edit text is saved to OldValue only on the first change after WasModified was
        /// cleared. Example: with Value "A", setting "B" and then "C" leaves OldValue at "A". The
        /// flag is shared with the other value setters, so an earlier edit to any of them stops
        /// this setter from saving.
        /// </summary>
        public string Value
        {
            get => paramValue;
            set
            {
                if (!isValuesModified)
                {
                    oldValueStr = paramValue;
                }
                
                paramValue = value;
                isValuesModified = true;

                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Apart from the constructor's load described at isDoubleTemp, this works like Value:
        /// OldDoubleValue is captured only on the first edit while WasModified is false.
        /// </summary>
        public double DoubleValue
        {
            get => doubleValue;
            set
            {
                if (!isDoubleTemp)
                {
                    if (!isValuesModified)
                    {
                        oldDoubleValue = doubleValue;
                    }
                    isValuesModified = true;
                }
                else
                {
                    isDoubleTemp = false;
                }

                doubleValue = value;
                OnPropertyChanged("DoubleValue");
            }
        }

        public ForgeTypeId ParameterGroup
        {
            get => parameterGroup;
            set
            {
                parameterGroup = value;
                OnPropertyChanged("ParameterGroup");
            }
        }

        public string ParameterGroupName
        {
            get => parameterGroupName;
            set
            {
                parameterGroupName = value;
                OnPropertyChanged("ParameterGroupName");
            }
        }

        public string DummyStringForThirdColumn => dummyString;

        public DataGridFieldType FieldType
        {
            get => fieldType;
            set
            {
                fieldType = value;
                OnPropertyChanged("FieldType");
            }
        }

        public bool EditableCombobox
        {
            get => editableCombobox;
            set
            {
                editableCombobox = value;
                OnPropertyChanged("EditableCombobox");
            }
        }

        public List<string> ComboValues
        {
            get => comboValues;
            set
            {
                comboValues = value;
                OnPropertyChanged("ComboValues");
            }
        }

        public string SelectedComboValue
        {
            get => selectedComboValue;
            set
            {
                selectedComboValue = value;
                OnPropertyChanged("SelectedComboValue");
            }
        }

        /// <summary>
        /// Unlike the other value setters, this one saves SelectedComboValue as the old value, not
        /// the previous combo text.
        /// </summary>
        public string СomboBoxText
        {
            get => comboBoxText;
            set
            {
                if (!isValuesModified)
                {
                    oldComboBoxText = SelectedComboValue;
                }

                comboBoxText = value;
                isValuesModified = true;

                OnPropertyChanged("СomboBoxText");
            }
        }

        public EnvUIMaterial MaterialValue
        {
            get => materialValue;
            set
            {
                if (!isValuesModified)
                {
                    oldMaterialValue = materialValue;
                }

                materialValue = value;
                isValuesModified = true;

                OnPropertyChanged("MaterialValue");
            }
        }

        public EnvAssociatedImage ImageValue
        {
            get => imageValue;
            set
            {
                if (!isValuesModified)
                {
                    oldImageValue = imageValue;
                }

                imageValue = value;
                isValuesModified = true;

                OnPropertyChanged("ImageValue");
            }
        }

        public InternalUnitType ParameterOldConnectorUnitType
        {
            get => parameterOldConnectorUnitType;
            set
            {
                parameterOldConnectorUnitType = value;
                OnPropertyChanged("ParameterOldConnectorUnitType");
            }
        }

        /// <summary>
        /// A single flag covers all value kinds. GetParameterWithValue clears it, and clearing it
        /// by hand makes the next edit capture an old value again.
        /// </summary>
        public bool WasModified
        {
            get => isValuesModified;
            set => isValuesModified = value;
        }

        public string OldValue
        {
            get => oldValueStr;
            set => oldValueStr = value;
        }

        public ForgeTypeId ParameterDataType
        {
            get => parameterDataType;
            set => parameterDataType = value;
        }

        public BuiltInParameter BuiltInParameter
        {
            get => builtInParameter;
            set => builtInParameter = value;
        }

        public EnvParameterType EnvParameterType
        {
            get => envParameterType;
            set
            {
                envParameterType = value;
                OnPropertyChanged("EnvParameterType");
            }
        }

        /// <summary>
        /// Collects the non-empty string values this parameter has on every type from
        /// GetSimilarTypes. It looks the parameter up by id when builtInParameter is INVALID, and
        /// by built-in parameter otherwise. Duplicates are dropped and first-seen order is kept:
        /// types holding "A", "", "A", "B" give ["A", "B"]. The new list replaces comboValues
        /// without a change notification.
        /// </summary>
        private void SetComboValues(FamilySymbol fSymbol)
        {
            var paramValues = new List<string>();
            var similarTypesIDs = fSymbol.GetSimilarTypes().ToList();
            var similarTypes = (from typeId in similarTypesIDs select fSymbol.Document.GetElement(typeId)).ToList();

            foreach (var familyType in similarTypes)
            {
                var familyTypeParameterValue = string.Empty;

                if (builtInParameter.Equals(BuiltInParameter.INVALID))
                {
                    familyTypeParameterValue = familyType.Parameters.Cast<Parameter>()
                        .FirstOrDefault(x => x.Id.Equals(paramId))
                        ?.AsString() ?? string.Empty;
                }
                else
                {
                    familyTypeParameterValue =
                        familyType.get_Parameter(builtInParameter)?.AsString() ?? string.Empty;
                }

                if (familyTypeParameterValue != string.Empty)
                {
                    paramValues.Add(familyTypeParameterValue);
                }
            }

            paramValues = paramValues.GroupBy(x => x).Select(x => x.Key).ToList();
            comboValues = paramValues;

            FindSelectedComboValueString();
        }

        /// <summary>
        /// Uses the current paramValue as the combo text when the list holds it; otherwise appends
        /// it, so the current value is always a choice. Example: list ["A", "B"] with value "C"
        /// becomes ["A", "B", "C"] with text "C". Writing the comboBoxText field, not the
        /// СomboBoxText property, leaves WasModified and the old combo text untouched.
        /// </summary>
        private void FindSelectedComboValueString()
        {
            var paramHasBeenFound = false;

            if (ComboValues.Any())
            {
                var selectedComboSimilarValues = ComboValues.Where(x => x.Equals(paramValue)).ToList();
                if (selectedComboSimilarValues.Any())
                {
                    comboBoxText = selectedComboSimilarValues.First();
                    paramHasBeenFound = true;
                }
            }

            if (!paramHasBeenFound)
            {
                ComboValues.Add(paramValue);
                comboBoxText = paramValue;
            }
        }

        /// <summary>
        /// symbolId must resolve to a FamilySymbol in doc. The row is matched to the symbol's
        /// parameter by Id, and the value comes back in the form its field type needs: text for
        /// combo, TextBox, TypeName and TypeMark rows, a material id, an image type id, or a
        /// double. WasModified is cleared first, even when nothing matches. A missing parameter or
        /// an unhandled field type gives (null, null).
        /// </summary>
        public (Parameter, object) GetParameterWithValue(ElementId symbolId)
        {
            var targetValue = (parameter: (Parameter)null, fieldValue: (object)null);

            WasModified = false;
            var familySymbol = doc.GetElement(symbolId) as FamilySymbol;
            var symbolParameter = familySymbol.Parameters.Cast<Parameter>().Where(x => x.Id.Equals(Id)).FirstOrDefault();

            if (symbolParameter != null)
            {
                if (FieldType == DataGridFieldType.ComboBox)
                {
                    return (symbolParameter, СomboBoxText);
                }

                if (FieldType == DataGridFieldType.TextBox ||
                    FieldType == DataGridFieldType.TypeName ||
                    FieldType == DataGridFieldType.TypeMark)
                {
                    return (symbolParameter, Value);
                }

                if (FieldType == DataGridFieldType.Material)
                {
                    return (symbolParameter, MaterialValue.Id);
                }

                if (FieldType == DataGridFieldType.Image)
                {
                    // For Image rows the id comes from SpecialElementIds.SetImageParameter applied
                    // to this row, not straight from ImageValue.
                    var imageTypeId = SpecialElementIds.SetImageParameter(doc, this);
                    return (symbolParameter, imageTypeId);
                }

                if (FieldType == DataGridFieldType.Measurable)
                {
                    return (symbolParameter, DoubleValue);
                }
            }

            return targetValue;
        }

        /// <summary>
        /// Uses the same mapping as GetParameterWithValue but does no symbol lookup and no flag
        /// reset. Any field type not listed, Image included, falls through to
        /// ImageValue.ImageTypeId.
        /// </summary>
        public object GetValue()
        {
            return FieldType == DataGridFieldType.ComboBox ? СomboBoxText :
                FieldType == DataGridFieldType.TextBox || FieldType == DataGridFieldType.TypeName ||
                FieldType == DataGridFieldType.TypeMark ? Value :
                FieldType == DataGridFieldType.Material ? MaterialValue.Id :
                FieldType == DataGridFieldType.Measurable ? DoubleValue :
                (object)ImageValue.ImageTypeId;
        }

        /// <summary>
        /// Rebuilds the combo choices from the given symbol's similar types. Rows of other field
        /// types are left unchanged.
        /// </summary>
        public void UpdateComboValues(ElementId symbolId)
        {
            if (FieldType == DataGridFieldType.ComboBox)
            {
                var familySymbol = doc.GetElement(symbolId) as FamilySymbol;
                SetComboValues(familySymbol);
            }
        }


        /// <summary>
        /// Copies the backing fields directly, so no PropertyChanged event fires and no old value
        /// is captured. ComboValues is the same List instance in both rows, so adding to one shows
        /// in the other. Material and image values, current and old, go through their own Clone.
        /// </summary>
        public EnvPlantingParameter Clone()
        {
            return new EnvPlantingParameter
            {
                isInstanceParameter = IsInstanceParameter,
                builtInParameter = BuiltInParameter,
                comboValues = ComboValues,
                doc = Doc,
                doubleValue = DoubleValue,
                dummyString = DummyStringForThirdColumn,
                editableCombobox = EditableCombobox,
                fieldType = FieldType,
                paramId = Id,
                isEnabledInUI = IsEnabledInUI,
                isProject = IsProject,
                isShared = IsShared,
                IsTypeName1 = IsTypeName,
                IsScaleFactor1 = IsScaleFactor,
                IsSymbolSize1 = IsSymbolSize,
                materialValue = MaterialValue?.Clone(),
                imageValue = ImageValue?.Clone(),
                paramName = Name,
                oldComboBoxText = OldComboBoxText,
                oldMaterialValue = OldMaterialValue?.Clone(),
                oldImageValue = OldImageValue?.Clone(),
                oldValueStr = OldValue,
                parameterDataType = ParameterDataType,
                parameterGroup = ParameterGroup,
                parameterGroupName = ParameterGroupName,
                readOnlyParameter = ReadOnlyParameter,
                selectedComboValue = SelectedComboValue,
                SharedGuid1 = SharedGuid,
                comboBoxText = СomboBoxText,
                isValuesModified = WasModified,
                paramValue = Value,
                parameterOldConnectorUnitType = ParameterOldConnectorUnitType,
                envParameterType = EnvParameterType,
            };
        }

        private void OnPropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }


        public Document Doc
        {
            get => doc;
            set => doc = value;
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
            get => IsTypeName1;
            set => IsTypeName1 = value;
        }

        public Guid SharedGuid
        {
            get => SharedGuid1;
            set => SharedGuid1 = value;
        }

        public bool IsTempForCreation
        {
            get => IsTempForCreation1;
            set => IsTempForCreation1 = value;
        }

        public bool IsSymbolSize
        {
            get => IsSymbolSize1;
            set => IsSymbolSize1 = value;
        }

        public bool IsScaleFactor
        {
            get => IsScaleFactor1;
            set => IsScaleFactor1 = value;
        }

        private bool isInstanceParameter;
        private bool isParameterToFiltering;
        private bool isParameterOldConnector;
        private bool isEnabledInUI;
        private Document doc;
        private bool readOnlyParameter;
        private ElementId paramId;
        private string paramName;
        private string paramValue;
        private double doubleValue;
        private ForgeTypeId parameterGroup;
        private string parameterGroupName;
        private string dummyString;
        private DataGridFieldType fieldType;
        private bool editableCombobox;
        private List<string> comboValues;
        private string selectedComboValue;
        private string comboBoxText;
        private EnvUIMaterial materialValue;
        private EnvAssociatedImage imageValue;
        private InternalUnitType parameterOldConnectorUnitType;
        private bool isValuesModified = false;
        private string oldValueStr;
        private double oldDoubleValue;
        private EnvUIMaterial oldMaterialValue;
        private EnvAssociatedImage oldImageValue;
        private string oldComboBoxText;
        private ForgeTypeId parameterDataType;
        private BuiltInParameter builtInParameter;
        /// <summary>
        /// Set only by the FamilySymbol constructor just before it loads a double; the DoubleValue
        /// setter clears it on that same assignment.
        /// </summary>
        private bool isDoubleTemp = false;
        private bool isShared = false;
        private bool isProject = false;
        private bool IsTypeName1 = false;
        private Guid SharedGuid1 = Guid.Empty;
        private bool IsTempForCreation1 = false;
        private bool IsSymbolSize1 = false;
        private bool IsScaleFactor1 = false;
        /// <summary>
        /// Stays None unless the FamilySymbol constructor or the property setter assigns it.
        /// </summary>
        private EnvParameterType envParameterType = EnvParameterType.None;
    }
}
