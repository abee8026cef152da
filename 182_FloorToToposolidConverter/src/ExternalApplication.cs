/*
 * Registers and posts a custom Revit error whose only resolution deletes a temporary helper
 * element. RegisterFailureDefinition must run while the add-in starts up, because Revit accepts
 * new failure definitions only then. PostFailureWarning later reuses the same GUID to raise that
 * error against the given elements. The helper it offers to delete is a duplicated wall type with
 * a name that no existing wall type uses.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FloorToToposolidConverter.Entities.MultilangManagerNS;
using FloorToToposolidConverter.IoC;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ExternalApplication : ExternalApplicationBase
{
    /// <summary>
    /// Links the registered definition to the messages posted later, so both methods must use this
    /// same value.
    /// </summary>
    private Guid AvoidDeletingElementsFailureGuid = new Guid("169b77ab-4de3-4676-91c1-036eb97c51be");

    public void RegisterFailureDefinition(UIControlledApplication application)
    {
        var multlang = IoCContainer.MainResolve<ILocalizer>();
        string failureMessageText = multlang.Translate2(MultiLangKey.MsgCanNotRebuildOpenings);
        string failureMessageResolveOption = multlang.Translate2(MultiLangKey.BtnCancelCanNotRebuildOpenings);
        FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(AvoidDeletingElementsFailureGuid),
            FailureSeverity.Error, failureMessageText)
            .AddResolutionType(FailureResolutionType.DeleteElements, failureMessageResolveOption, typeof(DeleteElements));
    }

    public void PostFailureWarning(Document doc, IList<ElementId> failureIds)
    {
        var element = GetProcessElement(doc);
        FailureMessage message = new FailureMessage( new FailureDefinitionId(AvoidDeletingElementsFailureGuid));
        // The resolution deletes the newly duplicated wall type; the ids in failureIds are only
        // marked as the failing elements.
        message.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(doc, element.Id));
        message.SetFailingElements(failureIds);
        doc.PostFailure(message);
    }

    /// <summary>
    /// Creates an element, so it needs an open transaction; it copies whichever wall type the
    /// collector returns first.
    /// </summary>
    private Element GetProcessElement(Document doc)
    {
        var allWallTypes = new FilteredElementCollector(doc).OfClass(typeof(WallType)).ToElements();
        WallType wallType = (WallType)allWallTypes.FirstOrDefault();
        var names = allWallTypes.Select(s => s.Name).ToList();
        var name = FindNewName("IntermediateStuffDeleteCopy", names);
        return wallType.Duplicate(name);
    }

    /// <summary>
    /// If the name is unused it is returned unchanged; otherwise numbered suffixes are tried from 0
    /// upward, so with "X" and "X(0)" taken the result is "X(1)".
    /// </summary>
    private string FindNewName(string oldNameSpace, List<string> Names)
    {
        var oldName = oldNameSpace;
        if (Names.All(s => s != oldName))
        {
            return oldName;
        }
        return Enumerable.Range(0, int.MaxValue).Select(num => oldName + "(" + num.ToString() + ")")
            .FirstOrDefault(name => Names.All(t => t != name));
    }
}
