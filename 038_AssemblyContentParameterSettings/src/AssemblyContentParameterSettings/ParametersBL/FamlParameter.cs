/*
 * Holds the parameter descriptions that the settings work with. FamlParameter is a mutable record
 * for one parameter. It can be identified by a shared GUID, a string or ElementId, or a built-in
 * enum, and its ParameterType setter also derives a combo-box colour and a sort weight. Parameter
 * and Parameters describe a fixed list of six general built-in parameters with localized names.
 * Parameters.ContainsThisParameter tells whether a family parameter's internal definition is one
 * of them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Autodesk.Revit.DB;

namespace AssemblyContentParameterSettings.ParametersBL
{
    /// <summary>
    /// Класс, который содержит информацию о параметрах семейства.
    /// </summary>
    public class FamlParameter : INotifyPropertyChanged
    {
        /// <summary>
        /// The name of the general description parameter, the one the assembly tag's description stands for.
        /// </summary>
        public static string DS_ASSEMBLY_DESCRIPTION_NAME
        {
            // Translated on every read, so the value follows the current localization instead of
            // being cached.
            get { return Localizer.Translate(HelperStrings.DescriptionLocale); }
        }
        /// <summary>
        /// Событие изменения свойств класса.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private string name;
        private GeneralParameters generalParameters;
        private string guid;
        private string id;
        /// <summary>
        /// Kept separately from the string id; ParseToElementId fills it from id when id holds an
        /// integer.
        /// </summary>
        private ElementId elementId;
        private BuiltInParameter builtInName;
        /// <summary>
        /// Cached string form of builtInName, refreshed by the BuiltInName setter.
        /// </summary>
        private string builtInNameStr;
        private ParameterType parameterType;
        /// <summary>
        /// Nullable: null, the constructor default, means no value has been given, distinct from
        /// both true and false.
        /// </summary>
        private bool? isIntanceParameterForFamily;
        /// <summary>
        /// colorInCmb and sortRatio are derived in the ParameterType setter. The parameterless
        /// constructor assigns the parameterType field directly, so these two keep their defaults
        /// (null and 0) until ParameterType is set through the property.
        /// </summary>
        private string colorInCmb;
        private GlobalType globalType;
        private int sortRatio;
        private string familyCategoryName;
        private string familyName;
        private bool isSeparateNeeded;

        /// <summary>
        /// Starts with no GUID, an invalid id and ElementId, empty names, BuiltInParameter.INVALID
        /// and None for every enum. builtInNameStr stays null because the field is assigned here,
        /// not the BuiltInName setter.
        /// </summary>
        public FamlParameter()
        {
            this.guid = null;
            this.id = HelperStrings.InvalidElementId;
            this.elementId = Autodesk.Revit.DB.ElementId.InvalidElementId;
            this.name = string.Empty;
            this.builtInName = BuiltInParameter.INVALID;
            this.parameterType = ParameterType.None;
            this.isIntanceParameterForFamily = null;
            this.globalType = GlobalType.None;
            this.familyCategoryName = string.Empty;
            this.familyName = string.Empty;
            this.isSeparateNeeded = false;
            this.generalParameters = GeneralParameters.None;
        }
        /// <summary>
        /// Copy constructor; old must not be null, since every value is read through its
        /// properties.
        /// </summary>
        public FamlParameter(FamlParameter old)
        {
            this.guid = old.Guid;
            this.id = old.Id;
            this.name = old.Name;
            this.builtInName = old.BuiltInName;
            // Assigned through the property, not the field, so colour and sort ratio are derived
            // again from the copied type; for example, copying a Shared parameter gives Gold and
            // 4.
            this.ParameterType = old.ParameterType;
            this.isIntanceParameterForFamily = old.IsIntanceParameterForFamily;
            this.globalType = old.GlobalType;
            this.familyCategoryName = old.FamilyCategoryName;
            this.familyName = old.FamilyName;
            this.isSeparateNeeded = old.IsSeparateNeeded;
            this.generalParameters = old.GeneralParametersName;
        }

        /// <summary>
        /// Имя параметра в текущем языке.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        /// <summary>
        /// Используется для получения UI интерфейса для параметров из ревита
        /// </summary>
        public GeneralParameters GeneralParametersName
        {
            get
            {
                return generalParameters;
            }
            set
            {
                generalParameters = value;
            }
        }
        /// <summary>
        /// Глобальный уникальный идентификатор для семейного параметра, используется только для параметров в семействе.
        /// </summary>
        public string Guid
        {
            get
            {
                return guid;
            }
            set
            {
                guid = value;
            }
        }
        /// <summary>
        /// ID для параметров проекта, используется только для параметров проектов.
        /// </summary>
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        public ElementId ElementId
        {
            get
            {
                return elementId;
            }
            set
            {
                elementId = value;
            }
        }
        /// <summary>
        /// Используется понять, какой параметр используется.
        /// </summary>
        public BuiltInParameter BuiltInName
        {
           
            get
            {
                BuiltInParameter result = builtInName;
                return result;
            }
            set
            {
                builtInName = value;
                // Every assignment refreshes builtInNameStr by formatting the enum with a format
                // string from Lookup2, so the two stay in step unless BuiltInNameStr is later set
                // on its own.
                builtInNameStr = BuiltInName.ToString(Lookup2.cn(929315140));
            }
        }
        /// <summary>
        /// Сторковое поле BuiltInName
        /// </summary>
        public string BuiltInNameStr
        {
            get { return builtInNameStr; }
            // Setting the string does not change BuiltInName.
            set { builtInNameStr = value; }
        }
        /// <summary>
        /// Используется для определения типа параметра.
        /// </summary>
        public ParameterType ParameterType
        {
            get
            {
                ParameterType result = parameterType;
                return result;
            }
            set
            {
                parameterType = value;

                // Each type maps to a combo-box colour and a sort weight: None -1, Environment 0,
                // General 1, System 2, Project 3, Shared 4, Family 5; any other value gets white
                // and 0.
                switch (parameterType)
                {
                    case ParameterType.None:
                        colorInCmb = HelperStrings.White;
                        sortRatio = -1;
                        break;
                    case ParameterType.General:
                        colorInCmb = HelperStrings.White;
                        sortRatio = 1;
                        break;
                    case ParameterType.Shared:
                        colorInCmb = HelperStrings.Gold;
                        sortRatio = 4;
                        break;
                    case ParameterType.Project:
                        colorInCmb = HelperStrings.LightGreen;
                        sortRatio = 3;
                        break;
                    case ParameterType.Family:
                        colorInCmb = HelperStrings.LightBlue;
                        sortRatio = 5;
                        break;
                    case ParameterType.System:
                        // System is the only case whose colour comes from Lookup2 rather than a
                        // HelperStrings constant.
                        colorInCmb = Lookup2.cn(929315084);
                        sortRatio = 2;
                        break;
                    case ParameterType.Environment:
                        colorInCmb = HelperStrings.White;
                        sortRatio = 0;
                        break;
                    default:
                        colorInCmb = HelperStrings.White;
                        sortRatio = 0;
                        break;
                }
            }
        }
        /// <summary>
        /// Нужно для понимая, можно ли дать параметру перенос по общим параметрам семейства.
        /// </summary>
        public bool? IsIntanceParameterForFamily
        {
            get
            {
                return isIntanceParameterForFamily;
            }
            set
            {
                isIntanceParameterForFamily = value;
            }
        }
        /// <summary>
        /// Written by the ParameterType setter but also settable directly; a direct value is
        /// overwritten by the next ParameterType assignment.
        /// </summary>
        public string ColorInCmb
        {
            get
            {
                return colorInCmb;
            }
            set
            {
                colorInCmb = value;
            }
        }
        /// <summary>
        /// Нужно для понимания, является ли параметр глобальным.
        /// </summary>
        public GlobalType GlobalType
        {
            get
            {
                return globalType;
            }
            set { globalType = value; }
        }
        /// <summary>
        /// Данное поле указывает в какой последовательности будут отбираться параметры, если будет какое то пересечение по имени или guid.
        /// </summary>
        public int SortRatio
        {
            get { return sortRatio; }
            // Holds the weight derived from ParameterType; a direct assignment lasts only until
            // ParameterType is set again.
            set { sortRatio = value; }
        }
        public string FamilyCategoryName
        {
            get { return familyCategoryName; }
            set { familyCategoryName = value; }
        }
        public string FamilyName
        {
            get { return familyName; }
            set { familyName = value; }
        }
        /// <summary>
        /// Whether the parameter is a shared parameter (taken from its type).
        /// </summary>
        public bool IsShared
        {
            // Derived from parameterType, so it has no backing field and cannot disagree with the
            // type.
            get { return parameterType == ParameterType.Shared; }
        }
        /// <summary>
        /// Нужно для понимания, нужно ли будет отделять от других параметров.
        /// </summary>
        public bool IsSeparateNeeded
        {
            get { return isSeparateNeeded; } 
            set { isSeparateNeeded = value; }
        }
        /// <summary>
        /// Преобразует строковый Id в ElementId, если он является целым числом.
        /// </summary>
        public void ParseToElementId()
        {
            // intId starts at -1 but is used only when parsing succeeds.
            int intId = -1;

            // For example, an id of "315" becomes ElementId(315), while a non-numeric or null id
            // makes TryParse fail and elementId keeps its previous value.
            bool isParse = int.TryParse(id, out intId);
            if (isParse)
            {
                elementId = new ElementId(intId);
            }
        }
    }

    /// <summary>
    /// Minimal description of one general built-in parameter: display name, built-in enum and its
    /// GeneralParameters category.
    /// </summary>
    public class Parameter
    {
        private BuiltInParameter builtInName;
        private string name;
        private GeneralParameters generalParametersName;
        public Parameter() { }

        public BuiltInParameter BuiltInName
        {
            get { return builtInName; }
            set { builtInName = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public GeneralParameters GeneralParametersName
        {
            get { return generalParametersName; }
            set { generalParametersName = value; }
        }
    }

    public class Parameters
    {
        private List<Parameter> parameterList;

        /// <summary>
        /// Builds six entries in a fixed order: family name, type name, description, cost, type
        /// comments, type mark. Each display name is translated once here, so a later language
        /// change needs a new Parameters instance.
        /// </summary>
        public Parameters()
        {
            parameterList = new List<Parameter>();

            Parameter p1 = new Parameter();
            p1.Name = Localizer.Translate(HelperStrings.FamilyNameLocale);
            p1.BuiltInName = BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM;
            p1.GeneralParametersName = GeneralParameters.Family;
            parameterList.Add(p1);

            Parameter p2 = new Parameter();
            p2.Name = Localizer.Translate(HelperStrings.TypeNameLocale);
            p2.BuiltInName = BuiltInParameter.SYMBOL_NAME_PARAM;
            p2.GeneralParametersName = GeneralParameters.Type;
            parameterList.Add(p2);

            Parameter p3 = new Parameter();
            p3.Name = Localizer.Translate(HelperStrings.DescriptionLocale);
            p3.BuiltInName = BuiltInParameter.ALL_MODEL_DESCRIPTION;
            p3.GeneralParametersName = GeneralParameters.Description;
            parameterList.Add(p3);

            Parameter p4 = new Parameter();
            p4.Name = Localizer.Translate(HelperStrings.CostLocale);
            p4.BuiltInName = BuiltInParameter.ALL_MODEL_COST;
            p4.GeneralParametersName = GeneralParameters.Cost;
            parameterList.Add(p4);

            Parameter p5 = new Parameter();
            p5.Name = Localizer.Translate(HelperStrings.CommentsLocale);
            p5.BuiltInName = BuiltInParameter.ALL_MODEL_TYPE_COMMENTS;
            p5.GeneralParametersName = GeneralParameters.TypeComments;
            parameterList.Add(p5);

            Parameter p6 = new Parameter();
            p6.Name = Localizer.Translate(HelperStrings.MarkLocale);
            p6.BuiltInName = BuiltInParameter.ALL_MODEL_TYPE_MARK;
            p6.GeneralParametersName = GeneralParameters.TypeMark;
            parameterList.Add(p6);
        }

        public List<Parameter> ParameterList
        {
            get { return this.parameterList; }
            // Replacing the list drops the six built-in entries unless the caller supplies them
            // again.
            set {parameterList = value; }
        }

        /// <summary>
        /// Проверяет, содержится ли встроенный параметр внутреннего определения в списке общих параметров.
        /// </summary>
        /// <param name="internalDif">Внутреннее определение параметра семейства.</param>
        /// <returns>Содержится ли встроенный параметр в списке.</returns>
        public bool ContainsThisParameter(InternalDefinition internalDif)
        {
            bool isContains = false;
            // Both sides go through the same formatted ToString, so an entry matches when its
            // formatted built-in value equals the definition's; internalDif must not be null.
            string str = internalDif.BuiltInParameter.ToString(Lookup2.cn(929315140));
            // Linear scan over the list that stops at the first match; with no match, or an empty
            // list, the result stays false.
            foreach (Parameter item in parameterList)
            {
                string str1 = item.BuiltInName.ToString(Lookup2.cn(929315140));
                if (str1 == str)
                {
                    isContains = true;
                    break;
                }
            }
            return isContains;
        }
    }
}
