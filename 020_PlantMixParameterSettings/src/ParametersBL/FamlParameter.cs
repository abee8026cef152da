using System;
using System.ComponentModel;
using Autodesk.Revit.DB;

namespace PlantMixParameterSettings.ParametersBL
{
    /// <summary>
    /// Row model for one parameter in the grid. Raises no PropertyChanged itself, so the grid sees
    /// changes only when it re-reads the row.
    /// </summary>
    public class FamlParameter : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Default constructor
        /// </summary>
        public FamlParameter()
        {
            m_guid = null;
            // Id starts as "-1" rather than empty, so ParseToElementId on a default instance
            // parses a number instead of failing on an empty string.
            m_id = (-1).ToString();
            // Stays in step with the "-1" Id above until ParseToElementId is called.
            m_elementId = ElementId.InvalidElementId;
            m_name = String.Empty;
            m_builtInName = BuiltInParameter.INVALID;
            m_parameterType = ParameterType.None;
            m_isIntanceParameter = null;
            m_globalType = GlobalType.None;
            m_categoryName = String.Empty;
            m_familyName = String.Empty;
            m_isSeparateNeeded = false;
            m_generalParametersName = GeneralParameters.None;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="old"></param>
        public FamlParameter(FamlParameter old)
        {
            // Copies through the properties, including ElementId and BuiltInNameStr.
            m_guid = old.Guid;
            m_id = old.Id;
            m_elementId = old.ElementId;
            m_name = old.Name;
            m_builtInName = old.BuiltInName;
            m_builtInNameStr = old.BuiltInNameStr;
            // Goes through the setter, not the field, so the copy gets ColorInCmb and SortRatio
            // recomputed from the type instead of copied.
            ParameterType = old.ParameterType;
            m_isIntanceParameter = old.IsIntanceParameterForFamily;
            m_globalType = old.GlobalType;
            m_categoryName = old.FamilyCategoryName;
            m_familyName = old.FamilyName;
            m_isSeparateNeeded = old.IsSeparateNeeded;
            m_generalParametersName = old.GeneralParametersName;
        }

        // Properties of a parameter => which column of MainDataGrid it is
        /// <summary>
        /// Name of the parameter <=> "Параметр" column
        /// </summary>
        private string m_name;
        public string Name
        {
            get => m_name;
            set => m_name = value; 
        }

        private GeneralParameters m_generalParametersName;
        public GeneralParameters GeneralParametersName
        {
            get => m_generalParametersName;
            set => m_generalParametersName = value;
        }

        /// <summary>
        /// GUID of the parameter => "GUID" column, won't be displayed in MainGridData
        /// </summary>
        private string m_guid;
        public string Guid
        {
            get => m_guid;
            set => m_guid = value;
        }

        /// <summary>
        /// Id of the parameter => "Id" column, won't be displayed in MainGridDatat, use it or elementId
        /// </summary>
        private string m_id;
        public string Id
        {
            get => m_id;
            set => m_id = value;
        }
        /// <summary>
        /// ElementId of the parameter => "Id" column, won't be displayed in MainGridData, use it or Id since they are the same
        /// </summary>
        private ElementId m_elementId;
        public ElementId ElementId
        {
            get => m_elementId;
            set => m_elementId = value;
        }

        /// <summary>
        /// BuiltInName of the parameter, will display the parameter on the DataGrid row
        /// </summary>
        private BuiltInParameter m_builtInName;
        public BuiltInParameter BuiltInName
        {
            get
            {
                // Returns the stored enum. BuiltInNameStr is kept in step only when this setter is
                // used.
                BuiltInParameter tmp = m_builtInName;
                return tmp;
            }
            set
            {
                m_builtInName = value;
                // "D" gives the enum's integer value as a decimal string rather than its name, so
                // text comparisons match on the numeric value. The default constructor writes
                // m_builtInName directly, so this string stays null until the setter is called.
                m_builtInNameStr = m_builtInName.ToString("D");
            }
        }

        private string m_builtInNameStr;
        public string BuiltInNameStr
        {
            get => m_builtInNameStr;
            set => m_builtInNameStr = value;
        }

        /// <summary>
        /// To display the parameter type => "Тип параметра" column
        /// </summary>
        private ParameterType m_parameterType;
        public ParameterType ParameterType
        {
            get => m_parameterType;
            // Setting the type always overwrites ColorInCmb and SortRatio. Set the type first when
            // both are wanted, or the later type change undoes any manual colour or ratio.
            set
            {
                m_parameterType = value;
                switch (m_parameterType)
                {
                    case ParameterType.None:
                        m_colorInCmb = "Green";
                        // None gets -1, below every real type, so untyped rows sort apart from the
                        // rest. Environment and unknown values share 0.
                        m_sortRatio = -1;
                        break;
                    case ParameterType.General:
                        m_colorInCmb = "Green";
                        m_sortRatio = 1;
                        break;
                    case ParameterType.Shared:
                        m_colorInCmb = "Blue";
                        m_sortRatio = 4;
                        break;
                    case ParameterType.Project:
                        m_colorInCmb = "Green";
                        m_sortRatio = 3;
                        break;
                    case ParameterType.Family:
                        m_colorInCmb = "Turquoise";
                        m_sortRatio = 5;
                        break;
                    case ParameterType.System:
                        m_colorInCmb = "Yellow";
                        m_sortRatio = 2;
                        break;
                    case ParameterType.Environment:
                        m_colorInCmb = "Green";
                        m_sortRatio = 0;
                        break;
                    default:
                        m_colorInCmb = "Green";
                        m_sortRatio = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// To determine if the parameter is instance by comparing it for families => "Семейства" column
        /// </summary>
        private bool? m_isIntanceParameter;
        public bool? IsIntanceParameterForFamily
        {
            get => m_isIntanceParameter; 
            set => m_isIntanceParameter = value; 
        }

        /// <summary>
        /// Colour of the parameter in the combo box, set together with the parameter type
        /// </summary>
        private string m_colorInCmb;
        public string ColorInCmb
        {
            get => m_colorInCmb;
            set => m_colorInCmb = value;
        }

        /// <summary>
        /// "Статус" in DataGrid and turn column visibility => GLOBAL CHANGES!
        /// </summary>
        private GlobalType m_globalType;
        public GlobalType GlobalType
        {
            get => m_globalType;
            set => m_globalType = value;
        }

        /// <summary>
        /// For sorting rows in DataGrid
        /// </summary>
        private int m_sortRatio;
        public int SortRatio
        {
            get => m_sortRatio;
            set => m_sortRatio = value;
        }

        /// <summary>
        /// To display family category
        /// </summary>
        private string m_categoryName;
        public string FamilyCategoryName
        {
            get => m_categoryName;
            set => m_categoryName = value;
        }

        /// <summary>
        /// To display if it's represent family name or not
        /// </summary>
        private string m_familyName;
        public string FamilyName
        {
            get => m_familyName;
            set => m_familyName = value;
        }

        /// <summary>
        /// Flag for GetAllParameters
        /// </summary>
        private bool m_isSeparateNeeded;
        public bool IsSeparateNeeded
        {
            get => m_isSeparateNeeded;
            set => m_isSeparateNeeded = value;
        }

        /// <summary>
        /// Throws if Id is not a parseable ElementId string, for example after Id is cleared to
        /// empty.
        /// </summary>
        public void ParseToElementId()
        {
            m_elementId = ElementId.Parse(m_id);
        }
    }
}
