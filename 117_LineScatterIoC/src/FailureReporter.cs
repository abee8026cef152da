/*
 * Registers an error failure definition whose resolution deletes elements, and posts such a
 * failure against a freshly duplicated wall type. Each step tries a primary GUID first and, if
 * anything throws, repeats with a fallback GUID, swallowing a second exception, so neither public
 * method throws from these steps. PostDeleteFailure builds its message from the same two GUIDs, so
 * it relies on a definition registered under one of them.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class FailureReporter
{
    public FailureReporter()
    {
    }

    private Guid GetPrimaryFailureGuid()
    {
        return new Guid(StringResolver.mj(-865794532));
    }

    private Guid GetFallbackFailureGuid()
    {
        return new Guid(StringResolver.mj(-865794527));
    }

    public void RegisterFailureDefinitions()
    {
        try
        {
            var failureDefinitionId = new FailureDefinitionId(GetPrimaryFailureGuid());
            var text = Localizer.Translate(StringResolver.mj(-865794442));

            var failureDefinition = FailureDefinition.CreateFailureDefinition(failureDefinitionId,
                FailureSeverity.Error,
                text);

            // The resolution type is bound to DeleteElements, matching the resolution
            // PostDeleteFailure attaches.
            failureDefinition.AddResolutionType(FailureResolutionType.DeleteElements, Localizer.Translate(StringResolver.mj(-865794453)),
                typeof(DeleteElements));
        }
        catch
        {
            // Any exception on the primary path, including one from translation or GUID parsing,
            // leads here, and the same definition is built under the fallback id.
            try
            {
                var failureDefinitionId = new FailureDefinitionId(GetFallbackFailureGuid());
                var text = Localizer.Translate(StringResolver.mj(-865794442));

                var failureDefinition = FailureDefinition.CreateFailureDefinition(failureDefinitionId,
                    FailureSeverity.Error,
                    text);

                failureDefinition.AddResolutionType(FailureResolutionType.DeleteElements, Localizer.Translate(StringResolver.mj(-865794453)),
                    typeof(DeleteElements));
            }
            catch
            {
            }
        }
    }

    public void PostDeleteFailure(Document doc)
    {
        // If no wall type could be duplicated, nothing is posted.
        var element = CreateTemporaryWallType(doc);
        bool? flag = element?.IsValidObject;
        if (flag != true)
        {
        }
        else
        {
            try
            {
                var failureMessage = new FailureMessage(new FailureDefinitionId(GetPrimaryFailureGuid()));
                // The resolution names the new wall type, so resolving the failure deletes it.
                var failureResolution = DeleteElements.Create(doc, element.Id);
                failureMessage.AddResolution(FailureResolutionType.DeleteElements, failureResolution);
                doc.PostFailure(failureMessage);
            }
            catch
            {
                try
                {
                    var failureMessage = new FailureMessage(new FailureDefinitionId(GetFallbackFailureGuid()));
                    var failureResolution = DeleteElements.Create(doc, element.Id);
                    failureMessage.AddResolution(FailureResolutionType.DeleteElements, failureResolution);
                    doc.PostFailure(failureMessage);
                }
                catch
                {
                }
            }
        }
    }

    private Autodesk.Revit.DB.Element CreateTemporaryWallType(Document doc)
    {
        Autodesk.Revit.DB.Element result;
        try
        {
            // Any existing wall type serves as the template, and a document with none yields null.
            var wallType = new FilteredElementCollector(doc).OfClass(typeof(WallType)).FirstElement() as WallType;
            if (wallType == null)
            {
                result = null;
            }
            else
            {
                var typeNames = new FilteredElementCollector(doc)
                    .OfClass(typeof(WallType))
                    .Select(element => element.Name)
                    .ToList<string>();

                // Names are gathered from every wall type so the duplicate cannot clash with an
                // existing one.
                string name = DeriveUniqueName(StringResolver.mj(-865794427), typeNames);
                var duplicate = wallType.Duplicate(name);
                result = duplicate;
            }
        }
        catch (Exception)
        {
            // Any failure in lookup or duplication yields null, which PostDeleteFailure treats as
            // nothing to post.
            result = null;
        }

        return result;
    }

    private string DeriveUniqueName(string baseName, IList<string> existingValues)
    {
        bool exists = existingValues.Any(typeName => typeName == baseName);
        string result;
        if (!exists)
        {
            result = baseName;
        }
        else
        {
            // Appends 0, 1, 2 and so on until a free name appears: if "Temp" and "Temp0" are
            // taken, "Temp1" is returned.
            result = Enumerable.Range(0, int.MaxValue)
                .Select(index => baseName + index)
                .FirstOrDefault(typeName => !existingValues.Contains(typeName));
        }

        return result;
    }
}
