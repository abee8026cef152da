// Stand-in for the host (Revit API): a type of a family document, holding its parameter values.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FamilyType
    {
        internal FamilyType(string name)
        {
            Name = name;
        }

        public ElementId AsElementId(FamilyParameter familyParameter) => Values.TryGetValue(familyParameter.Definition.Name, out var value) ? value as ElementId ?? ElementId.InvalidElementId : ElementId.InvalidElementId;

        public string Name { get; internal set; }

        /// <summary>Stand-in only: the values this type holds, by parameter name.</summary>
        internal Dictionary<string, object> Values { get; } = new Dictionary<string, object>();
    }
}
