/*
 * Opens a family file, found by building a path from resource strings, and reads the GUID of its
 * first shared parameter.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.DefaultMaterialManagerNS;

internal sealed partial class DefaultMaterialManager : IDefaultMaterialManager
{
    public string GetDefaultTagFamily(string familyName)
    {
        // The family name has a second resource string appended before both go to GetFamilyPath.
        return GetFamilyPath(StringResources.Get(-203472486), familyName + StringResources.Get(-203472451));
    }

    public Guid GetParamGuid(Autodesk.Revit.ApplicationServices.Application application)
    {
        string familyPath = GetDefaultTagFamily(StringResources.Get(-203472297));
        Document familyDocument = application.OpenDocumentFile(familyPath);
        // Yields Guid.Empty when the family holds no SharedParameterElement.
        Guid guid = new FilteredElementCollector(familyDocument)
            .OfClass(typeof(SharedParameterElement))
            .Cast<SharedParameterElement>()
            .Select(parameter => parameter.GuidValue)
            .FirstOrDefault();
        // Closed with false, so the family file is not saved.
        familyDocument.Close(false);
        return guid;
    }
}
