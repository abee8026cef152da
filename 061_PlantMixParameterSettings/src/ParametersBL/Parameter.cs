/*
 * Defines a fixed set of general type parameters and a lookup against it. Parameter pairs a Revit
 * built-in parameter with a localized display name and a GeneralParameters tag. Parameters builds
 * six of them at construction and answers whether a given InternalDefinition refers to one of
 * those built-ins.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlantMixParameterSettings.ParametersBL
{
	public class Parameter
	{
		public Parameter() { }


		private BuiltInParameter _builtInName;
		public BuiltInParameter BuiltInName
		{
			get
			{
				return this._builtInName;
			}
			set
			{
				this._builtInName = value;
			}
		}




		private string _name;
		public string Name
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
			}
		}




		private GeneralParameters _generalParametersName;
		public GeneralParameters GeneralParametersName
		{
			get
			{
				return this._generalParametersName;
			}
			set
			{
				this._generalParametersName = value;
			}
		}
	}


	public class Parameters
	{
		public Parameters()
		{
			// Builds the list in a fixed order: family name, type name, description, cost, type
			// comments, type mark. Display names come from Localizer keys, so they reflect the
			// localization in effect when the object is constructed.
			_parameterList = new List<Parameter>();
			Parameter param_0_FamilyName = new Parameter();
			param_0_FamilyName.Name = Localizer.GetLocalizedText("FamilyName");
			param_0_FamilyName.BuiltInName = BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM;
			param_0_FamilyName.GeneralParametersName = GeneralParameters.Family;
			_parameterList.Add(param_0_FamilyName);

			Parameter param_1_TypeName = new Parameter();
			param_1_TypeName.Name = Localizer.GetLocalizedText("TypeName");
			param_1_TypeName.BuiltInName = BuiltInParameter.SYMBOL_NAME_PARAM;
			param_1_TypeName.GeneralParametersName = GeneralParameters.Type;
			_parameterList.Add(param_1_TypeName);

			Parameter param_2_TypeDescription = new Parameter();
			param_2_TypeDescription.Name = Localizer.GetLocalizedText("TypeDescription");
			param_2_TypeDescription.BuiltInName = BuiltInParameter.ALL_MODEL_DESCRIPTION;
			param_2_TypeDescription.GeneralParametersName = GeneralParameters.Description;
			_parameterList.Add(param_2_TypeDescription);

			Parameter param_3_TypesCost = new Parameter();
			param_3_TypesCost.Name = Localizer.GetLocalizedText("Cost");
			param_3_TypesCost.BuiltInName = BuiltInParameter.ALL_MODEL_COST;
			param_3_TypesCost.GeneralParametersName = GeneralParameters.Cost;
			_parameterList.Add(param_3_TypesCost);

			Parameter param_4_TypeComments = new Parameter();
			param_4_TypeComments.Name = Localizer.GetLocalizedText("TypeComments");
			param_4_TypeComments.BuiltInName = BuiltInParameter.ALL_MODEL_TYPE_COMMENTS;
			param_4_TypeComments.GeneralParametersName = GeneralParameters.TypeComments;
			_parameterList.Add(param_4_TypeComments);

			Parameter param_5_TypeMark = new Parameter();
			param_5_TypeMark.Name = Localizer.GetLocalizedText("TypeMark");
			param_5_TypeMark.BuiltInName = BuiltInParameter.ALL_MODEL_TYPE_MARK;
			param_5_TypeMark.GeneralParametersName = GeneralParameters.TypeMark;
			_parameterList.Add(param_5_TypeMark);
		}

		/// <summary>
		/// Matches by comparing enum member names as strings and stops at the first hit; for
		/// example, a definition whose BuiltInParameter is ALL_MODEL_COST returns true. Definitions
		/// that are not built-in report INVALID, which is not in the list, so they return false. A
		/// null argument throws.
		/// </summary>
		public bool ContainsThisParameter(InternalDefinition internalDif)
		{
			bool containsOurBuiltIn = false;

			string paramToCheck = internalDif.BuiltInParameter.ToString();

			foreach (Parameter param in _parameterList)
			{
				string paramInList = param.BuiltInName.ToString();
				if (paramInList == paramToCheck)
				{
					containsOurBuiltIn = true;
					break;
				}
			}
			return containsOurBuiltIn;
		}

		private List<Parameter> _parameterList;
		public List<Parameter> ParameterList
		{
			get
			{
				return this._parameterList;
			}
			// Replacing the list changes what ContainsThisParameter checks; a null list makes that
			// method throw.
			set
			{
				this._parameterList = value;
			}
		}
	}
}
