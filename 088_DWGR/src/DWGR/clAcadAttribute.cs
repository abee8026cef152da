/*
 * Mutable record for one attribute: its AttrTypes type, value, name and a separate Revit name,
 * each a plain get/set property.
 */
using System;

namespace DWGR
{
    public class clAcadAttribute
    {
        AttrTypes mType;
        string mValue;
        string mName;
        string mRevitName;

        public clAcadAttribute()
        {
        }

        public AttrTypes Type { get => mType; set => mType = value; }
        public string Value { get => mValue; set => mValue = value; }
        public string Name { get => mName; set => mName = value; }
        public string RevitName { get => mRevitName; set => mRevitName = value; }
    }
}
