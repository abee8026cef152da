/*
 * Builds a fixed list of six common Revit model parameters, each pairing a Russian display label
 * with a BuiltInParameter and a GeneralParameters value. Parameter is a plain holder for one
 * entry. Parameters fills its list in the constructor, and ContainsThisParameter checks whether a
 * Revit definition's built-in parameter is in that list.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlantMixParameterSettings.ParametersBL
{
    /// <summary>
    /// Has no logic; a new instance keeps its field defaults until the object that creates it
    /// assigns the properties.
    /// </summary>
    public class Parameter
    {
        private BuiltInParameter m_builtInName;
        private string m_name;
        private GeneralParameters m_generalParametersName;

        public Parameter()
        {

        }

        public BuiltInParameter BuiltInName
        {
            get => m_builtInName;
            set => m_builtInName = value;
        }

        public string Name
        {
            get => m_name;
            set => m_name = value;
        }

        public GeneralParameters GeneralParametersName 
        {
            get => m_generalParametersName;
            set => m_generalParametersName = value;
        }


    }

    public class Parameters
    {
        /// <summary>
        /// Entries stay in the order the constructor adds them. The setter replaces the whole list,
        /// so ContainsThisParameter then searches the replacement, and a null list makes its
        /// foreach throw.
        /// </summary>
        private List<Parameter> paramList = new List<Parameter>();

        public Parameters()
        {
            Parameter family = new Parameter();
            family.Name = "Семейство";
            family.BuiltInName = BuiltInParameter.ALL_MODEL_FAMILY_NAME;
            family.GeneralParametersName = GeneralParameters.Family;
            paramList.Add(family);

            Parameter type = new Parameter();
            type.Name = "Типоразмер";
            type.BuiltInName = BuiltInParameter.ALL_MODEL_TYPE_NAME;
            type.GeneralParametersName = GeneralParameters.Type;
            paramList.Add(type);

            Parameter description = new Parameter();
            description.Name = "Описание";
            description.BuiltInName = BuiltInParameter.ALL_MODEL_DESCRIPTION;
            description.GeneralParametersName = GeneralParameters.Description;
            paramList.Add(description);

            Parameter cost = new Parameter();
            cost.Name = "Стоимость";
            cost.BuiltInName = BuiltInParameter.ALL_MODEL_COST;
            cost.GeneralParametersName = GeneralParameters.Cost;
            paramList.Add(cost);

            Parameter typeComments = new Parameter();
            typeComments.Name = "Описание типоразмера";
            typeComments.BuiltInName = BuiltInParameter.ALL_MODEL_TYPE_COMMENTS;
            typeComments.GeneralParametersName = GeneralParameters.TypeComments;
            paramList.Add(typeComments);

            Parameter typeMark = new Parameter();
            typeMark.Name = "Марка типоразмера";
            typeMark.BuiltInName = BuiltInParameter.ALL_MODEL_TYPE_MARK;
            typeMark.GeneralParametersName = GeneralParameters.TypeMark;
            paramList.Add(typeMark);
        }

        public List<Parameter> ParameterList 
        {
            get => paramList;
            set => paramList = value;
        }

        /// <summary>
        /// Formats both enum values with "D", the integer value as a decimal string, so a match
        /// means equal numeric values. For example, ALL_MODEL_COST matches only the cost entry. The
        /// loop stops at the first match, and an empty list returns false.
        /// </summary>
        public bool ContainsThisParameter(InternalDefinition internalDif) 
        {
            bool isContains = false;

            string internalDifStr = internalDif.BuiltInParameter.ToString("D");
            string paramListBipStr;
            foreach (Parameter item in paramList) 
            {
                paramListBipStr = item.BuiltInName.ToString("D");
                if (paramListBipStr == internalDifStr) 
                {
                    isContains = true; 
                    break;
                }
            }
            return isContains;
        }

    }

}
