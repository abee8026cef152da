/*
 * Copies an embedded family template out of the running assembly into a "ColorAnalyse" folder
 * under the system temp directory, and can open that copy to read a shared parameter GUID.
 * GetDefaultTagFamily writes tagTemplate.rfa under a caller-chosen file name, and GetParamGuid
 * uses it with the name "2.rfa". GetParamGuid then opens the copy through the Revit application,
 * reads it and closes it. File.Create overwrites any earlier copy with the same name.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.DefaultMaterialManagerNS;

internal sealed class DefaultMaterialManager : IDefaultMaterialManager
{
    public string GetDefaultTagFamily(string tagNumber)
    {
        return GetEmbeddedFile("tagTemplate.rfa", tagNumber + ".rfa");
    }
    private string GetEmbeddedFile(string resourceName, string fileName)
    {
        var tempPath = GetTempPath();

        if (!Directory.Exists(tempPath))
        {
            Directory.CreateDirectory(tempPath);
        }

        var filePath = Path.Combine(tempPath, fileName);
        using (var stream = GetResourceStream(resourceName))
        {
            var bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            using (var fileStream = File.Create(filePath))
            {
                fileStream.Write(bytes, 0, bytes.Length);
            }
        }

        return filePath;
    }
    private Stream GetResourceStream(string resourceName)
    {
        // The resource name is appended to a fixed namespace prefix, so only templates embedded
        // under that folder are found.
        return Assembly.GetExecutingAssembly()
            .GetManifestResourceStream("ColorAnalyseCommonSchemas.2020.Templates." + resourceName);
    }

    public Guid GetParamGuid(Autodesk.Revit.ApplicationServices.Application app)
    {
        var path = GetDefaultTagFamily("2");
        var doc = app.OpenDocumentFile(path);
        // FirstOrDefault yields Guid.Empty when the family holds no shared parameter.
        var projectParamId = new FilteredElementCollector(doc)
            .OfClass(typeof(SharedParameterElement))
            .Cast<SharedParameterElement>()
            .Select(x => x.GuidValue)
            .FirstOrDefault();
        // The family is closed without saving, so the temp copy stays unchanged.
        doc.Close(false);
        return projectParamId;
    }

    private string GetTempPath()
    {
        return Path.Combine(Path.GetTempPath(), "ColorAnalyse");
    }
}
