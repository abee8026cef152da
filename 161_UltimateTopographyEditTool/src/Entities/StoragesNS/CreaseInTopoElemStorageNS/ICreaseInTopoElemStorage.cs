/*
 * Save takes an element and a list of Line, GetSavedCreases returns such a list, and IsMarked
 * returns a Boolean for an element.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS
{
    internal interface ICreaseInTopoElemStorage
    {
        void Save(Element element, IList<Line> lines);
        IList<Line> GetSavedCreases(Element element);
        Boolean IsMarked(Element element);
    }
}
