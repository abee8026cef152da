using Autodesk.Revit.DB;
using DWGR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace DWGRCS.MVVM.VM.Parmeters
{
    /// <summary>
    /// class that converts acad attribute value to feet value taking in account its type and unit of the revit` parameter
    /// </summary>
    public class AcadParameterConverter
    {
        private clAcadAttribute _acadAttribute;
        private Parameter _parameter;

        public AcadParameterConverter(clAcadAttribute acadAttribute, Parameter parameter)
        {
            _acadAttribute = acadAttribute;
            _parameter = parameter;
        }

        public double AsFoot()
        {
            // Only Length and Area attributes are converted; any other attribute type returns 0
            // rather than failing.
            if (!IsNumeric())
            {
                return 0;
            }

            try
            {
                // Commas are turned into dots and parsed with the invariant culture, so "2,5" and
                // "2.5" both give 2.5 whatever the machine locale is.
                double val = Convert.ToDouble(_acadAttribute.Value.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);

                // The number is taken to be in the parameter's display unit and becomes Revit
                // internal units; for a length in millimetres, 304.8 becomes 1.0 foot.
                return UnitUtils.ConvertToInternalUnits(val, _parameter.GetUnitTypeId());
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public bool IsNumeric()
        {
            if (_acadAttribute.Type == AttrTypes.Length || _acadAttribute.Type == AttrTypes.Area)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// This class represent combination of acad attributes values types
    /// </summary>
    public class BlockType
    {
        private string _blockName;
        private Dictionary<string, string> _paramValues;
        private List<clBlocks> _blocks;

        public BlockType(string blockName, Dictionary<string, string> paramValues)
        {
            BlockName = blockName;
            ParamValues = paramValues;
            Blocks = new List<clBlocks>();
        }

        public string BlockName { get => _blockName; set => _blockName = value; }

        /// <summary>
        /// First string is name of acad parameters
        /// Second string is type of acad parameter
        /// </summary>
        public Dictionary<string, string> ParamValues { get => _paramValues; set => _paramValues = value; }

        public List<clBlocks> Blocks { get => _blocks; set => _blocks = value; }

        /// <summary>
        /// Function that tells is this BlockType instance is the same as one that was generated from
        /// the some acad parameters
        /// </summary>
        /// <param name="block">Object of block class that contains additional parameters</param>
        /// <returns></returns>
        public bool IsBlockTYpe(clBlocks block)
        {
            // Every key in ParamValues must appear among the block's attributes with the same type
            // name; extra attributes on the block do not matter, and an empty ParamValues matches
            // any block.
            foreach (KeyValuePair<string, string> param in ParamValues)
            {
                if (block.AcadAttributes.Where(item => item.Name == param.Key && item.Type.ToString() == param.Value).Count() == 0)
                {
                    return false;
                }
            }

            return true;
        }

        public string GetBlockTypeName(string blName)
        {
            string name = string.Empty;

            //Name from block name
            if (BlockName != MainViewModel.BLOCK_TYPE_NONE && !string.IsNullOrEmpty(blName))
            {
                // The block name is used as a prefix only when the type is not the BLOCK_TYPE_NONE
                // type, and each part is followed by " -".
                name = blName + " -";
            }

            //Name from attribute values
            foreach (KeyValuePair<string, string> attValue in ParamValues)
            {
                // A value that contains a type word such as "Area" or "Integer" has those words
                // removed, so a value made only of type words drops out of the name.
                string val = !IsInvalidName(attValue.Value) ? attValue.Value :
                      attValue.Value
                       .Replace("Integer", string.Empty)
                       .Replace("Bool", string.Empty)
                       .Replace("String", string.Empty)
                       .Replace("Area", string.Empty)
                       .Replace("Volume", string.Empty)
                       .Replace("Distance", string.Empty)
                       .Replace("Angle", string.Empty)
                       .Replace("Number", string.Empty)
                       .Replace("Number", string.Empty)
                       .Replace("Slope", string.Empty)
                       .Replace("Custom", string.Empty);

                if (!string.IsNullOrEmpty(val))
                {
                    name = name + val + " -";
                }
            }

            //Remove the last character of the separator from the end of string
            if (name.Length > 0)
            {
                name = name.Substring(0, name.Length - 1);
            }
            return name;
        }

        public List<string> GetInvalidNames()
        {
            List<string> list = new List<string>();

            foreach (KeyValuePair<string, string> attValue in ParamValues)
            {
                bool val = IsInvalidName(attValue.Value);
                if (val)
                {
                    // The keys are returned, not the values, so the caller gets the attribute
                    // names whose values contain a type word.
                    list.Add(attValue.Key);
                }
            }

            return list;
        }

        private bool IsInvalidName(string attValue)
        {
            // The match is case-sensitive and finds the words anywhere inside the value, so
            // "Numbers" and "StringA" also count as invalid.
            Regex RxInvalidOptions = new Regex("(Bool|Area|Volume|Distance|Angle|Number|Custom|String|Slope|Integer)");

            return RxInvalidOptions.IsMatch(attValue);
        }
        public bool Equals(BlockType other)
        {
            if (ParamValues == null)
            {
                return false;
            }
            // Two types are equal only when they have the same block name and the same number of
            // keys.
            if (ParamValues.Count != other.ParamValues.Count || other.BlockName != BlockName)
            {
                return false;
            }

            //compare keys
            return ParamValues.Keys.All(otherBlTypekey => other.ParamValues.Keys.Contains(otherBlTypekey));
        }
    }
}
