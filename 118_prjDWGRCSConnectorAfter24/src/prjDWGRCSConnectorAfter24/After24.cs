/*
 * Static helpers that map a Revit geometry instance to the name or unique id of its symbol
 * element, and build shared-parameter creation options of text type. Both lookups resolve the
 * symbol id inside the instance's own document.
 */
using System;
using Autodesk.Revit.DB;


using prjDWGRCSConnectorAfter24;

using System.Runtime.CompilerServices;

namespace prjDWGRCSConnectorAfter24
{
    public static class After24
    {
        public static string GeometryInstanceSymbolName(GeometryInstance geometryInstance)
        {

            return geometryInstance.GetDocument().GetElement(geometryInstance.GetSymbolGeometryId().SymbolId).Name;
                

        }


        public static string GeometryInstanceSymbolUniqueId(GeometryInstance geometryInstance)
        {
 
            return geometryInstance.GetDocument().GetElement(geometryInstance.GetSymbolGeometryId().SymbolId).UniqueId;


        }

        public static ExternalDefinitionCreationOptions GetParameterDefiniotion(string name)
        {
            // The spec type fixes the parameter as a text parameter.
            return new ExternalDefinitionCreationOptions(name, SpecTypeId.String.Text);
        }
    }
}
