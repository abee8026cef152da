/*
 * Names the extensible storage field that holds the list of sub-entities.
 */
using Autodesk.Revit.DB;

namespace ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS
{
    internal static class ProjectFields
    {
        internal const string TypesOfEnvelopes = "TypesOfEnvelopes";
    }
}
