/*
 * Contract that turns a file at a path into Revit element ids or RootJson objects, both under
 * AlignmentCreationOptions. It also reads a RootJson back from an existing element, creates or
 * updates an element from a RootJson, and gives a guid string for an element id.
 */
using Autodesk.Revit.DB;
using InsertCivilData.AlignmentManagerNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using System.Collections.Generic;

namespace InsertCivilData.Entities.RevitAlignmentCreator
{
    internal interface IRevitAlignmentCreator
    {
        /// <summary>
        /// Returns element ids, not elements, so callers look the elements up in doc if they need
        /// them.
        /// </summary>
        IList<ElementId> CreateFromXML(Document doc, string path, AlignmentCreationOptions alignmentCreationOptions);
        IList<RootJson> GetClasses(Document doc, string path, AlignmentCreationOptions alignmentCreationOptions);
        RootJson GetRootJson(Element element);
        ElementId CreateAlignmentFromRootJson(Document doc, RootJson rootJson);
        void Update(Document doc, RootJson rootJson);
        string GetGuid(Document doc, ElementId id);
    }
}
