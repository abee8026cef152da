/*
 * Holds one parameter's description for display and sorting: identifiers (Guid, string Id,
 * ElementId), a Revit built-in parameter, its kind and its family context. Setting ParameterType
 * derives a colour name and a sort rank. Setting BuiltInName keeps a string copy of the enum name.
 * These derived values follow only when the properties are assigned, not the fields, and the copy
 * constructor relies on this by going through the setters. ElementId is filled separately: set Id
 * first, then call ParseToElementId.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;

namespace PlantMixParameterSettings.ParametersBL
{
    public class FamlParameter : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Starts with sentinel values: Id "-1", ElementId InvalidElementId,
        /// BuiltInParameter.INVALID, None for the enums and a null IsIntanceParameterForFamily. The
        /// fields are assigned directly, so the ParameterType setter does not run. ColorInCmb
        /// therefore stays null and SortRatio stays 0 until ParameterType is set through the
        /// property.
        /// </summary>
        public FamlParameter()
        {
            _guid = null;
            _id = "-1";

            _elementId = ElementId.InvalidElementId;
            _name = String.Empty;
            _builtInName = BuiltInParameter.INVALID;
            _parameterType = ParameterType.None;
            _parameterIsSharedParameter = null;
            _globalType = ParametersBL.GlobalType.None;
            _familyCategoryName = String.Empty;
            _familyName = String.Empty;
            _isSeparate = false;
            _generalParametersName = ParametersBL.GeneralParameters.None;
        }

        /// <summary>
        /// Copies through the property setters, so ParameterType recomputes ColorInCmb and
        /// SortRatio from the source's type. BuiltInName is written to the field, so BuiltInNameStr
        /// is not carried over and stays null. ElementId is not copied either, so call
        /// ParseToElementId on the copy when it is needed. A null source throws
        /// NullReferenceException.
        /// </summary>
        public FamlParameter(FamlParameter oldFamlParameter)
        {
            this.Guid = oldFamlParameter.Guid;
            this.Id = oldFamlParameter.Id;
            this.Name = oldFamlParameter.Name;
            _builtInName = oldFamlParameter.BuiltInName;
            this.ParameterType = oldFamlParameter.ParameterType;
            this.IsIntanceParameterForFamily = oldFamlParameter.IsIntanceParameterForFamily;
            this.GlobalType = oldFamlParameter.GlobalType;
            this.FamilyCategoryName = oldFamlParameter.FamilyCategoryName;
            this.FamilyName = oldFamlParameter.FamilyName;
            this.IsSeparateNeeded = oldFamlParameter.IsSeparateNeeded;

            this.GeneralParametersName = oldFamlParameter.GeneralParametersName;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private string _name;
        private GeneralParameters _generalParametersName;

        private string _guid;

        private string _id;

        private ElementId _elementId;

        private string _builtInNameStr;
        /// <summary>
        /// Backs IsIntanceParameterForFamily; null, as the default constructor leaves it, is a
        /// third state apart from true and false.
        /// </summary>
        private Nullable<bool> _parameterIsSharedParameter;
        private BuiltInParameter _builtInName;
        private ParameterType _parameterType;

        private string _colorInCmb;
        private GlobalType _globalType;
        /// <summary>
        /// Rank derived from ParameterType, ranging from -1 for None up to 5 for Family.
        /// </summary>
        private int _sortRatio;

        private string _familyCategoryName;
        private string _familyName;
        private bool _isSeparate;


        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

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

        public string Guid
        {
            get
            {
                return _guid;
            }
            set
            {
                _guid = value;
            }
        }

        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public ElementId ElementId
        {
            get
            {
                return _elementId;
            }
            set
            {
                _elementId = value;
            }
        }

        /// <summary>
        /// Setting this string does not change BuiltInName; only the BuiltInName setter keeps the
        /// two in step.
        /// </summary>
        public string BuiltInNameStr
        {
            get
            {
                return _builtInNameStr;
            }
            set
            {
                _builtInNameStr = value;
            }
        }

        public Nullable<bool> IsIntanceParameterForFamily
        {
            get
            {
                return _parameterIsSharedParameter;
            }
            set
            {
                _parameterIsSharedParameter = value;
            }
        }

        public string ColorInCmb
        {
            get
            {
                return _colorInCmb;
            }
            set
            {
                _colorInCmb = value;
            }
        }

        public GlobalType GlobalType
        {
            get
            {
                return _globalType;
            }
            set
            {
                _globalType = value;
            }
        }

        public int SortRatio
        {
            get
            {
                return _sortRatio;
            }
            set
            {
                _sortRatio = value;
            }
        }

        public string FamilyCategoryName
        {
            get
            {
                return _familyCategoryName;
            }
            set
            {
                _familyCategoryName = value;
            }
        }
        public string FamilyName
        {
            get
            {
                return _familyName;
            }
            set
            {
                _familyName = value;
            }
        }
        public bool IsSeparateNeeded
        {
            get
            {
                return _isSeparate;
            }
            set
            {
                _isSeparate = value;
            }
        }


        public BuiltInParameter BuiltInName
        {
            get
            {
                BuiltInParameter ret = this._builtInName;
                return ret;
            }
            // Keeps BuiltInNameStr equal to the enum member name, so SYMBOL_NAME_PARAM gives
            // "SYMBOL_NAME_PARAM".
            set
            {
                _builtInName = value;
                _builtInNameStr = _builtInName.ToString();
            }
        }

        public ParameterType ParameterType
        {
            get
            {
                ParameterType ret = _parameterType;
                return ret;
            }
            // Each type maps to a fixed colour name and sort rank: Environment 0, General 1,
            // System 2, Project 3, Shared 4, Family 5 and None -1. For example, assigning Shared
            // sets ColorInCmb to "Orange" and SortRatio to 4. Any value not listed falls to the
            // default branch, Gray with rank 0, the same as Environment.
            set
            {
                _parameterType = value;

                switch (_parameterType)
                {
                    case ParameterType.None:
                        _colorInCmb = "Gray";
                        _sortRatio = -1;
                        break;
                    case ParameterType.General:
                        _colorInCmb = "Gray";
                        _sortRatio = 1;
                        break;
                    case ParameterType.Shared:
                        _colorInCmb = "Orange";
                        _sortRatio = 4;
                        break;
                    case ParameterType.Project:
                        _colorInCmb = "Purple";
                        _sortRatio = 3;
                        break;
                    case ParameterType.Family:
                        _colorInCmb = "Green";
                        _sortRatio = 5;
                        break;
                    case ParameterType.System:
                        _colorInCmb = "Blue";
                        _sortRatio = 2;
                        break;
                    case ParameterType.Environment:
                        _colorInCmb = "Gray";
                        _sortRatio = 0;
                        break;

                    default:
                        _colorInCmb = "Gray";
                        _sortRatio = 0;
                        break;
                }

            }
        }

        /// <summary>
        /// Overwrites ElementId from the current string Id, so it must run after Id is assigned.
        /// Neither constructor nor the Id setter calls it.
        /// </summary>
        public void ParseToElementId()
        {
            _elementId = ElementId.Parse(_id);
        }
    }
}
