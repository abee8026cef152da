/*
 * Wraps one Revit family-type parameter as a bindable data-grid row, holding its current and
 * pre-edit value in the form its parameter type calls for. Each constructor reads a different
 * source (a type's Parameter, a FamilyParameter, a ParameterElement, the built-in type name or
 * mark, or a parameter still to be created) and picks a DataGridFieldType that decides which value
 * field is live. Edits arrive through property setters, which raise PropertyChanged and snapshot
 * the previous value while a shared modified flag is clear. GetParameterWithValue and GetValue
 * read the live field back by that same field type, and GetParameterWithValue clears the flag so
 * the next edit records fresh snapshots.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities
{
	/// <summary>
	/// Implements INotifyPropertyChanged so grid bindings refresh when a notifying setter runs; the
	/// setters that only assign a field raise no event.
	/// </summary>
	public class EnvPlantingParameter : INotifyPropertyChanged
	{
		private Document doc;
		private ElementId id;
		private string name;
		/// <summary>
		/// Text form of the value, read back for TextBox, TypeName and TypeMark rows and used as
		/// the seed for the combo selection and the material name.
		/// </summary>
		private string value;
		private double doubleValue;
		/// <summary>
		/// The old* fields hold the value seen just before the first edit made since wasModified
		/// was last cleared.
		/// </summary>
		private double oldDoubleValue;
		private string oldValue;
		private BuiltInParameter builtInParameter;
		private BuiltInParameterGroup parameterGroup;
		private string parameterGroupName;
		private InternalUnitType parameterOldConnectorUnitType;
		private ParameterType parameterType;
		private UnitType parameterDataType;
		private string dummyStringForThirdColumn;
		private DataGridFieldType fieldType;
		private List<string> comboValues;
		private string selectedComboValue;
		private string comboBoxText;
		private string oldComboBoxText;
		private EnvUIMaterial materialValue;
		private EnvUIMaterial oldMaterialValue;
		private EnvAssociatedImage imageValue;
		private EnvAssociatedImage oldImageValue;
		private bool wasInitiallyModified = false;
		private bool isMeasurableEditable = false;
		/// <summary>
		/// Raised by the symbol constructor just before its first DoubleValue assignment so that
		/// loading is not counted as an edit; the DoubleValue setter clears it.
		/// </summary>
		private bool isDouble = false;
		/// <summary>
		/// One flag shared by the Value, DoubleValue, СomboBoxText, MaterialValue and ImageValue
		/// setters: once any of them sets it, the others skip their snapshot until it is cleared
		/// again.
		/// </summary>
		private bool wasModified = false;
		private bool readOnlyParameter = false;
		private bool isEnabledInUI = false;
		private bool editableCombobox = false;
		private bool isShared = false;
		private bool isProject = false;
		private bool isTypeName = false;
		private bool isNoneParameter = false;
		private bool isTempForCreation = false;
		private bool isSymbolSize = false;
		private bool isScaleFactor = false;
		/// <summary>
		/// Stays Guid.Empty unless the row is a shared parameter or a temporary image parameter.
		/// </summary>
		private Guid sharedGuid = Guid.Empty;

		public event PropertyChangedEventHandler PropertyChanged;

		public bool IsEnabledInUI
		{
			get
			{
				return isEnabledInUI;
			}
			set
			{
				isEnabledInUI = value;
				RaisePropertyChanged("IsEnabledInUI");
			}
		}

		public bool ReadOnlyParameter
		{
			get
			{
				return readOnlyParameter;
			}
			set
			{
				readOnlyParameter = value;
				RaisePropertyChanged("ReadOnlyParameter");
			}
		}

		public ElementId Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
				RaisePropertyChanged("Id");
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
				RaisePropertyChanged("Name");
			}
		}

		public string Value
		{
			get
			{
				return value;
			}
			set
			{
				// Only the first edit since the flag was cleared records the old text: starting
				// from "a", setting "b" then "c" leaves OldValue as "a".
				if (!wasModified)
				{
					oldValue = this.value;
				}
				this.value = value;
				wasModified = true;
				RaisePropertyChanged("Value");
			}
		}

		public double DoubleValue
		{
			get
			{
				return doubleValue;
			}
			set
			{
				// During construction isDouble is true, so the loaded number is stored without
				// marking the row modified; that same set clears isDouble, and every later set
				// takes the snapshot path.
				if (!isDouble)
				{
					if (!wasModified)
					{
						oldDoubleValue = doubleValue;
					}
					wasModified = true;
				}
				else
				{
					isDouble = false;
				}
				doubleValue = value;
				RaisePropertyChanged("DoubleValue");
			}
		}

		public BuiltInParameterGroup ParameterGroup
		{
			get
			{
				return parameterGroup;
			}
			set
			{
				parameterGroup = value;
				RaisePropertyChanged("ParameterGroup");
			}
		}

		public string ParameterGroupName
		{
			get
			{
				return parameterGroupName;
			}
			set
			{
				parameterGroupName = value;
				RaisePropertyChanged("ParameterGroupName");
			}
		}

		public string DummyStringForThirdColumn
		{
			get
			{
				return dummyStringForThirdColumn;
			}
		}

		public DataGridFieldType FieldType
		{
			get
			{
				return fieldType;
			}
			set
			{
				fieldType = value;
				RaisePropertyChanged("FieldType");
			}
		}

		public bool EditableCombobox
		{
			get
			{
				return editableCombobox;
			}
			set
			{
				editableCombobox = value;
				RaisePropertyChanged("EditableCombobox");
			}
		}

		public List<string> ComboValues
		{
			get
			{
				return comboValues;
			}
			set
			{
				comboValues = value;
				RaisePropertyChanged("ComboValues");
			}
		}

		public string SelectedComboValue
		{
			get
			{
				return selectedComboValue;
			}
			set
			{
				selectedComboValue = value;
				RaisePropertyChanged("SelectedComboValue");
			}
		}

		/// <summary>
		/// The event name raised below is this property's own identifier, character for character,
		/// so bindings that refer to it keep updating; the two must change together.
		/// </summary>
		public string СomboBoxText
		{
			get
			{
				return comboBoxText;
			}
			set
			{
				if (!wasModified)
				{
					oldComboBoxText = comboBoxText;
				}
				comboBoxText = value;
				wasModified = true;
				RaisePropertyChanged("СomboBoxText");
			}
		}

		public EnvUIMaterial MaterialValue
		{
			get
			{
				return materialValue;
			}
			set
			{
				if (!wasModified)
				{
					oldMaterialValue = materialValue;
				}
				materialValue = value;
				wasModified = true;
				RaisePropertyChanged("MaterialValue");
			}
		}

		public EnvAssociatedImage ImageValue
		{
			get
			{
				return imageValue;
			}
			set
			{
				if (!wasModified)
				{
					oldImageValue = imageValue;
				}
				imageValue = value;
				wasModified = true;
				RaisePropertyChanged("ImageValue");
			}
		}

		public InternalUnitType ParameterOldConnectorUnitType
		{
			get
			{
				return parameterOldConnectorUnitType;
			}
			set
			{
				parameterOldConnectorUnitType = value;
				RaisePropertyChanged("ParameterOldConnectorUnitType");
			}
		}

		/// <summary>
		/// A plain setter: clearing it raises no event but re-arms the snapshot step of all five
		/// tracking setters.
		/// </summary>
		public bool WasModified
		{
			get
			{
				return wasModified;
			}
			set
			{
				wasModified = value;
			}
		}

		public string OldValue
		{
			get
			{
				return oldValue;
			}
			set
			{
				oldValue = value;
			}
		}

		public UnitType ParameterDataType
		{
			get
			{
				return parameterDataType;
			}
			set
			{
				parameterDataType = value;
			}
		}

		public ParameterType ParameterType
		{
			get
			{
				return parameterType;
			}
			set
			{
				parameterType = value;
			}
		}

		public BuiltInParameter BuiltInParameter
		{
			get
			{
				return builtInParameter;
			}
			set
			{
				builtInParameter = value;
			}
		}

		/// <summary>
		/// Builds a row from a type's Parameter, with value passed in as a string or a double; any
		/// other object leaves both value fields unset. allTypesCache, when given, spares document
		/// lookups while combo choices are gathered.
		/// </summary>
		public EnvPlantingParameter(FamilySymbol symbolItem, Parameter parameter, object value, Dictionary<ElementId, ElementType> allTypesCache = null)
		{
			doc = symbolItem.Document;
			clOldConnector connector = new clOldConnector(doc);
			wasInitiallyModified = false;
			id = parameter.Id;
			name = parameter.Definition.Name;
			ParameterOldConnectorUnitType = connector.GetInternalUnitType(parameter.Definition);
			parameterDataType = parameter.Definition.UnitType;
			parameterType = parameter.Definition.ParameterType;
			readOnlyParameter = parameter.IsReadOnly;
			fieldType = DataGridFieldType.TextBox;
			// Length parameters with these two names are flagged; the flags are only stored here,
			// not acted on.
			if (parameterType.Equals(ParameterType.Length))
			{
				if (string.Equals(name, "P_RepresentationMaterial"))
				{
					IsSymbolSize = true;
				}
				else if (string.Equals(name, "P_RepresentationScaleFactor"))
				{
					IsScaleFactor = true;
				}
			}
			// The string case writes the field directly, so it is not treated as an edit; the
			// double case goes through the DoubleValue setter with isDouble raised for the same
			// effect.
			string valueString;
			if ((valueString = value as string) != null)
			{
				this.value = valueString;
			}
			else if (value is double)
			{
				double doubleValue = (double)value;
				isDouble = true;
				DoubleValue = doubleValue;
			}
			// Only internal definitions carry a built-in id; for any other definition
			// builtInParameter keeps its default value, which the text branch below compares
			// against the type mark and type name ids.
			InternalDefinition parameterDefenition;
			if ((parameterDefenition = (parameter.Definition as InternalDefinition)) != null)
			{
				builtInParameter = parameterDefenition.BuiltInParameter;
			}
			// Material rows reuse the text value as the material name, so this must come after the
			// value assignment above.
			if (parameterType.Equals(ParameterType.Material))
			{
				fieldType = DataGridFieldType.Material;
				materialValue = new EnvUIMaterial
				{
					Id = parameter.AsElementId(),
					Name = this.value
				};
			}
			else if (parameterType.Equals(ParameterType.Image))
			{
				// Only shared image parameters become Image rows; a non-shared image parameter
				// stays a TextBox row. An id that is null, invalid or not an ImageType yields an
				// empty EnvAssociatedImage.
				if (parameter.IsShared)
				{
					sharedGuid = parameter.GUID;
					fieldType = DataGridFieldType.Image;
					bool flag = false;
					if (parameter.AsElementId() != (ElementId)null && !parameter.AsElementId().Equals(ElementId.InvalidElementId))
					{
						ImageType imageParameter;
						if ((imageParameter = (doc.GetElement(parameter.AsElementId()) as ImageType)) != null)
						{
							flag = true;
							imageValue = new EnvAssociatedImage(imageParameter);
						}
					}
					if (!flag)
					{
						imageValue = new EnvAssociatedImage();
					}
				}
			}
			else if (parameterType.Equals(ParameterType.Text) || parameterType.Equals(ParameterType.MultilineText))
			{
				// Type mark and type name get their own field types, and type name is forced
				// editable even if Revit reports it read-only. Every other text parameter becomes
				// an editable combo box whose choices come from similar types, which needs id,
				// builtInParameter and value to be set already.
				if (!builtInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_MARK))
				{
					if (builtInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_NAME))
					{
						fieldType = DataGridFieldType.TypeName;
						isTypeName = true;
						readOnlyParameter = false;
					}
					else
					{
						comboValues = new List<string>();
						fieldType = DataGridFieldType.ComboBox;
						SetComboValues(symbolItem, allTypesCache);
						editableCombobox = true;
					}
				}
				else
				{
					fieldType = DataGridFieldType.TypeMark;
				}
			}
			else if (CommonUtils.IsMeasurableSpec(parameterDataType))
			{
				// Editable measurable rows are flagged here; read-only ones keep both flags false.
				fieldType = DataGridFieldType.Measurable;
				if (!readOnlyParameter)
				{
					wasInitiallyModified = true;
					isMeasurableEditable = true;
				}
			}
			// The group label comes from LabelUtils, so it is the text Revit shows for that group.
			parameterGroup = parameter.Definition.ParameterGroup;
			parameterGroupName = LabelUtils.GetLabelFor(parameterGroup);
		}

		/// <summary>
		/// Builds a value-less row from a family-editor FamilyParameter with the same field-type
		/// rules as the symbol constructor, but reads no values and gathers no combo choices:
		/// material rows get no material, image rows always get an empty image whether shared or
		/// not, and the combo list starts empty.
		/// </summary>
		public EnvPlantingParameter(Document doc, FamilyParameter parameter)
		{
			this.doc = doc;
			clOldConnector oldConnector = new clOldConnector(doc);
			id = parameter.Id;
			name = parameter.Definition.Name;
			ParameterOldConnectorUnitType = oldConnector.GetInternalUnitType(parameter.Definition);
			parameterDataType = parameter.Definition.UnitType;
			parameterType = parameter.Definition.ParameterType;
			readOnlyParameter = parameter.IsReadOnly;
			fieldType = DataGridFieldType.TextBox;
			InternalDefinition parameterDefenition;
			if ((parameterDefenition = (parameter.Definition as InternalDefinition)) != null)
			{
				builtInParameter = parameterDefenition.BuiltInParameter;
			}
			if (parameterType.Equals(ParameterType.Material))
			{
				fieldType = DataGridFieldType.Material;
			}
			else if (parameterType.Equals(ParameterType.Image))
			{
				imageValue = new EnvAssociatedImage();
				fieldType = DataGridFieldType.Image;
			}
			else if (parameterType.Equals(ParameterType.Text) || parameterType.Equals(ParameterType.MultilineText))
			{
				if (!builtInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_MARK))
				{
					if (builtInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_NAME))
					{
						fieldType = DataGridFieldType.TypeName;
						isTypeName = true;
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
			else if (CommonUtils.IsMeasurableSpec(parameterDataType))
			{
				fieldType = DataGridFieldType.Measurable;
			}
			parameterGroup = parameter.Definition.ParameterGroup;
			parameterGroupName = LabelUtils.GetLabelFor(parameterGroup);
		}

		/// <summary>
		/// Builds a value-less row from a ParameterElement and records whether it is a shared
		/// parameter, with its GUID, or a project parameter. Image rows are made only for shared
		/// parameter elements; other image parameters stay TextBox rows.
		/// </summary>
		public EnvPlantingParameter(Document doc, ParameterElement parameter)
		{
			this.doc = doc;
			id = parameter.Id;
			name = parameter.Name;
			clOldConnector oldConnector = new clOldConnector(doc);
			ParameterOldConnectorUnitType = oldConnector.GetInternalUnitType(parameter.GetDefinition());
			parameterDataType = parameter.GetDefinition().UnitType;
			parameterType = parameter.GetDefinition().ParameterType;
			fieldType = DataGridFieldType.TextBox;
			if (parameterType.Equals(ParameterType.Material))
			{
				fieldType = DataGridFieldType.Material;
			}
			else if (parameterType.Equals(ParameterType.Image))
			{
				SharedParameterElement imageParameter;
				if ((imageParameter = (parameter as SharedParameterElement)) != null)
				{
					imageValue = new EnvAssociatedImage();
					fieldType = DataGridFieldType.Image;
				}
			}
			else if (parameterType.Equals(ParameterType.Text) || parameterType.Equals(ParameterType.MultilineText))
			{
				if (!builtInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_MARK))
				{
					if (builtInParameter.Equals(BuiltInParameter.ALL_MODEL_TYPE_NAME))
					{
						fieldType = DataGridFieldType.TypeName;
						isTypeName = true;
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
			else if (CommonUtils.IsMeasurableSpec(parameterDataType))
			{
				fieldType = DataGridFieldType.Measurable;
			}
			parameterGroup = parameter.GetDefinition().ParameterGroup;
			parameterGroupName = LabelUtils.GetLabelFor(parameterGroup);
			SharedParameterElement sharedParameter;
			// Exactly one of isShared and isProject ends up true.
			if ((sharedParameter = (parameter as SharedParameterElement)) != null)
			{
				isShared = true;
				sharedGuid = sharedParameter.GuidValue;
				return;
			}
			isProject = true;
		}

		/// <summary>
		/// Builds a synthetic row for the built-in type name or type mark, whose id comes from the
		/// BuiltInParameter value and whose label comes from LabelUtils; isTypeName wins if both
		/// flags are true. With neither flag the row is a placeholder carrying only the given name
		/// and IsNoneParameter.
		/// </summary>
		public EnvPlantingParameter(Document doc, string parameterName, bool isTypeName, bool isTypeMark = false)
		{
			this.doc = doc;
			this.isTypeName = isTypeName;
			if (isTypeName)
			{
				builtInParameter = BuiltInParameter.ALL_MODEL_TYPE_NAME;
				id = new ElementId(BuiltInParameter.ALL_MODEL_TYPE_NAME);
				name = LabelUtils.GetLabelFor(builtInParameter);
				fieldType = DataGridFieldType.TypeName;
				readOnlyParameter = false;
				parameterDataType = UnitType.UT_Number;
				parameterType = ParameterType.Text;
				return;
			}
			if (isTypeMark)
			{
				builtInParameter = BuiltInParameter.ALL_MODEL_TYPE_MARK;
				id = new ElementId(BuiltInParameter.ALL_MODEL_TYPE_MARK);
				name = LabelUtils.GetLabelFor(builtInParameter);
				fieldType = DataGridFieldType.TypeMark;
				readOnlyParameter = false;
				parameterDataType = UnitType.UT_Number;
				parameterType = ParameterType.Text;
				return;
			}
			IsNoneParameter = true;
			name = parameterName;
		}

		/// <summary>
		/// Builds a row for a parameter that does not exist yet. Image mode mints a fresh GUID for
		/// a new shared parameter in the IFC group; SymbolSize and ScaleFactor make Measurable
		/// length rows, the scale factor being read-only and in the INVALID group. Any other mode
		/// sets only the name, the document and the temp flag.
		/// </summary>
		public EnvPlantingParameter(Document doc, string parameterName, TempParameterMode tempParameterMode)
		{
			IsTempForCreation = true;
			this.doc = doc;
			name = parameterName;
			if (tempParameterMode.Equals(TempParameterMode.Image))
			{
				imageValue = new EnvAssociatedImage();
				sharedGuid = Guid.NewGuid();
				IsShared = true;
				fieldType = DataGridFieldType.Image;
				parameterDataType = UnitType.UT_Number;
				parameterType = ParameterType.Image;
				parameterGroup = BuiltInParameterGroup.PG_IFC;
				parameterGroupName = LabelUtils.GetLabelFor(parameterGroup);
				return;
			}
			if (tempParameterMode.Equals(TempParameterMode.SymbolSize))
			{
				IsSymbolSize = true;
				fieldType = DataGridFieldType.Measurable;
				ParameterOldConnectorUnitType = InternalUnitType.UT_SpecialPlantingSchedule;
				parameterDataType = UnitType.UT_Length;
				parameterType = ParameterType.Length;
				parameterGroup = BuiltInParameterGroup.PG_GEOMETRY;
				parameterGroupName = LabelUtils.GetLabelFor(parameterGroup);
				return;
			}
			if (tempParameterMode.Equals(TempParameterMode.ScaleFactor))
			{
				IsScaleFactor = true;
				readOnlyParameter = true;
				fieldType = DataGridFieldType.Measurable;
				ParameterOldConnectorUnitType = InternalUnitType.UT_SpecialPlantingSchedule;
				parameterDataType = UnitType.UT_Length;
				parameterType = ParameterType.Length;
				parameterGroup = BuiltInParameterGroup.INVALID;
				parameterGroupName = LabelUtils.GetLabelFor(parameterGroup);
			}
		}

		/// <summary>
		/// Used by Clone, which then fills fields through an object initializer.
		/// </summary>
		public EnvPlantingParameter()
		{
		}

		/// <summary>
		/// Fills comboValues with the distinct non-empty values this parameter holds across the
		/// types returned by GetSimilarTypes, then selects the row's current value.
		/// </summary>
		private void SetComboValues(FamilySymbol symbolItem, Dictionary<ElementId, ElementType> allTypesCache)
		{
			comboValues = new List<string>();
			List<ElementId> list = symbolItem.GetSimilarTypes().ToList<ElementId>();
			List<ElementType> list2 = new List<ElementType>(list.Count);
			foreach (ElementId elementId in list)
			{
				ElementType elementType;
				// A cache hit avoids a document lookup; a miss falls back to GetElement.
				if (allTypesCache != null && allTypesCache.TryGetValue(elementId, out elementType))
				{
					list2.Add(elementType);
				}
				else
				{
					list2.Add(symbolItem.Document.GetElement(elementId) as ElementType);
				}
			}
			foreach (ElementType symbol in list2)
			{
				string outValue = string.Empty;
				// A parameter with no built-in id cannot be queried by one, so it is found by
				// matching this row's ElementId among each type's parameters; a missing parameter
				// or a null string counts as empty.
				if (builtInParameter.Equals(BuiltInParameter.INVALID))
				{
					outValue = ((Parameter)Enumerable.Where<Parameter>(Enumerable.Cast<Parameter>(symbol.Parameters), delegate(Parameter _p)
					{
						ElementId id2 = _p.Id;
						return id2.Equals(id);
					}).FirstOrDefault<Parameter>())?.AsString() ?? string.Empty;
				}
				else
				{
					outValue = symbol.get_Parameter(builtInParameter)?.AsString() ?? string.Empty;
				}
				// Empty strings are dropped, so types without a value add no blank choice.
				if (outValue != string.Empty)
				{
					comboValues.Add(outValue);
				}
			}
			// GroupBy keeps groups in order of first appearance, so this removes duplicates and
			// keeps that order: ["B","A","B"] becomes ["B","A"].
			comboValues = Enumerable.ToList<string>(Enumerable.Select<IGrouping<string, string>, string>(comboValues.GroupBy((string item) => item), (IGrouping<string, string> group) => group.Key));
			GetComboBoxStringForDefinedCurrentSymbol();
		}

		/// <summary>
		/// Selects the row's own value in the choice list and appends it when no type holds it, so
		/// the current value is always offered: with choices ["A","B"] and value "C" the list
		/// becomes ["A","B","C"] and the text "C".
		/// </summary>
		private void GetComboBoxStringForDefinedCurrentSymbol()
		{
			bool isComboBoxTextAlreadyDefined = false;
			if (ListUtils.HasItems<string>(comboValues))
			{
				List<string> matchedValues = Enumerable.ToList<string>(Enumerable.Where<string>(comboValues, (string str) => str.Equals(value)));
				if (ListUtils.HasItems<string>(matchedValues))
				{
					// Assigns the field, not the property, so the initial selection is not
					// recorded as an edit.
					comboBoxText = Enumerable.First<string>(matchedValues);
					isComboBoxTextAlreadyDefined = true;
				}
			}
			if (!isComboBoxTextAlreadyDefined)
			{
				comboValues.Add(value);
				comboBoxText = value;
			}
		}

		/// <summary>
		/// Finds this row's parameter on the given type and pairs it with the live value for its
		/// field type, for a caller to write back.
		/// </summary>
		public ValueTuple<Parameter, object> GetParameterWithValue(ElementId symbolId)
		{
			Parameter parameter = null;
			ValueTuple<Parameter, object> result;
			try
			{
				// Clearing the flag first means the next edit after this call records fresh old
				// values; it is cleared even when the lookup below fails.
				WasModified = false;
				FamilySymbol symbol = doc.GetElement(symbolId) as FamilySymbol;
				parameter = Enumerable.FirstOrDefault<Parameter>(Enumerable.Where<Parameter>(Enumerable.Cast<Parameter>(symbol.Parameters), (Parameter p) => p.Id.Equals(Id)));
				if (parameter == null)
				{
					// Fallback when no parameter on the type has this id: match by definition
					// name, ignoring case through ToLower.
					parameter = Enumerable.FirstOrDefault<Parameter>(Enumerable.Where<Parameter>(Enumerable.Cast<Parameter>(symbol.Parameters), (Parameter p) => string.Equals(p.Definition.Name.ToLower(), name.ToLower())));
				}
				if (parameter != null)
				{
					if (FieldType == DataGridFieldType.ComboBox)
					{
						return new ValueTuple<Parameter, object>(parameter, СomboBoxText);
					}
					if (FieldType == DataGridFieldType.TextBox || FieldType == DataGridFieldType.TypeName || FieldType == DataGridFieldType.TypeMark)
					{
						return new ValueTuple<Parameter, object>(parameter, Value);
					}
					if (FieldType == DataGridFieldType.Material)
					{
						return new ValueTuple<Parameter, object>(parameter, MaterialValue.Id);
					}
					if (FieldType == DataGridFieldType.Image)
					{
						// Image rows do not return ImageValue directly;
						// ParametersBL.SetAssociateImageParameter is called with this row and
						// supplies the ElementId that is returned.
						ElementId newValue = ParametersBL.SetAssociateImageParameter(doc, this);
						return new ValueTuple<Parameter, object>(parameter, newValue);
					}
					if (FieldType == DataGridFieldType.Measurable)
					{
						return new ValueTuple<Parameter, object>(parameter, DoubleValue);
					}
				}
			}
			catch (Exception)
			{
			}
			// Reached when no parameter matches, when the field type has no branch above, or when
			// any exception is thrown, for example when the id does not resolve to a FamilySymbol;
			// callers get (null, null) in each case.
			result = new ValueTuple<Parameter, object>(null, null);
			return result;
		}

		/// <summary>
		/// Returns the live value by the same mapping as GetParameterWithValue but needs no
		/// document; a missing material gives null, and Image rows, like any field type not listed,
		/// fall through to the image type id.
		/// </summary>
		public object GetValue()
		{
			if (FieldType == DataGridFieldType.ComboBox)
			{
				return СomboBoxText;
			}
			if (FieldType == DataGridFieldType.TextBox || FieldType == DataGridFieldType.TypeName || FieldType == DataGridFieldType.TypeMark)
			{
				return Value;
			}
			if (FieldType == DataGridFieldType.Material)
			{
				return MaterialValue?.Id;
			}
			if (FieldType == DataGridFieldType.Measurable)
			{
				return DoubleValue;
			}
			return ImageValue.ImageTypeId;
		}

		public void UpdateComboValues(ElementId symbolId)
		{
			if (FieldType == DataGridFieldType.ComboBox)
			{
				FamilySymbol symbol = doc.GetElement(symbolId) as FamilySymbol;
			}
		}

		/// <summary>
		/// Copies state into a new row by assigning fields directly, so no PropertyChanged fires
		/// and the modified flag is copied as it is rather than set. Material and image values and
		/// their snapshots are cloned, while comboValues and doc are shared references, so a change
		/// to the list through one row shows in the other.
		/// </summary>
		public EnvPlantingParameter Clone()
		{
			EnvPlantingParameter clone = new EnvPlantingParameter
			{
				builtInParameter = BuiltInParameter,
				comboValues = ComboValues,
				doc = Doc,
				doubleValue = DoubleValue,
				dummyStringForThirdColumn = DummyStringForThirdColumn,
				editableCombobox = EditableCombobox,
				fieldType = FieldType,
				id = Id,
				isEnabledInUI = IsEnabledInUI,
				isProject = IsProject,
				isShared = IsShared,
				isTypeName = IsTypeName,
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
				sharedGuid = SharedGuid,
				comboBoxText = СomboBoxText,
				wasModified = WasModified,
				value = Value
			};
			return clone;
		}

		private void RaisePropertyChanged(string name)
		{
			// Copying the handler to a local before the null check avoids invoking a delegate that
			// was unsubscribed in between.
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged == null)
			{
				return;
			}
			propertyChanged(this, new PropertyChangedEventArgs(name));
		}

		public Document Doc
		{
			get
			{
				return doc;
			}
			set
			{
				doc = value;
			}
		}

		public EnvUIMaterial OldMaterialValue
		{
			get
			{
				return oldMaterialValue;
			}
			set
			{
				oldMaterialValue = value;
			}
		}

		public EnvAssociatedImage OldImageValue
		{
			get
			{
				return oldImageValue;
			}
			set
			{
				oldImageValue = value;
			}
		}

		public string OldComboBoxText
		{
			get
			{
				return oldComboBoxText;
			}
			set
			{
				oldComboBoxText = value;
			}
		}

		public double OldDoubleValue
		{
			get
			{
				return oldDoubleValue;
			}
			set
			{
				oldDoubleValue = value;
			}
		}

		public bool IsShared
		{
			get
			{
				return isShared;
			}
			set
			{
				isShared = value;
			}
		}

		public bool IsProject
		{
			get
			{
				return isProject;
			}
			set
			{
				isProject = value;
			}
		}

		public bool IsTypeName
		{
			get
			{
				return isTypeName;
			}
			set
			{
				isTypeName = value;
			}
		}

		public Guid SharedGuid
		{
			get
			{
				return sharedGuid;
			}
			set
			{
				sharedGuid = value;
			}
		}

		public bool IsTempForCreation
		{
			get
			{
				return isTempForCreation;
			}
			set
			{
				isTempForCreation = value;
			}
		}

		public bool IsSymbolSize
		{
			get
			{
				return isSymbolSize;
			}
			set
			{
				isSymbolSize = value;
			}
		}

		public bool IsScaleFactor
		{
			get
			{
				return isScaleFactor;
			}
			set
			{
				isScaleFactor = value;
			}
		}

		public bool IsNoneParameter
		{
			get
			{
				return isNoneParameter;
			}
			set
			{
				isNoneParameter = value;
			}
		}
	}
}
