/*
 * Shows a warning that lists elements with a wrong elevation and offers to delete them, then
 * reports whether the user's choice left every element in place. Post stores the document, opens a
 * transaction group and runs PostWithTrans, whose inner transaction posts the failure; Revit
 * processes it on commit, and AreAllElementsValid then checks the ids. The group is rolled back
 * afterwards, so any deletion is only a preview and the document is left unchanged. Init must have
 * registered the failure definition under the same GUID first.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.PublicAlignerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS.Messages.PublicPointsAlignerMessageNS;

internal class PublicPointsAlignerMessage : IPublicPointsAlignerMessage
{
    private System.Guid _guid => new System.Guid("F53F2261-FAE9-4032-B05C-0C3B1C51B58F");

    private Document _doc;

    public void Init()
    {
        IMultiLangManager multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();

        // Registers the warning text and a DeleteElements resolution under the fixed GUID;
        // PostWithTrans builds its FailureMessage from that same id.
        Autodesk.Revit.DB.FailureDefinition.CreateFailureDefinition(new Autodesk.Revit.DB.FailureDefinitionId(_guid),
            Autodesk.Revit.DB.FailureSeverity.Warning, multiLangManager.GetValue(MultiLangKey.ElementHasWrongElevationMsg))
            .AddResolutionType(Autodesk.Revit.DB.FailureResolutionType.DeleteElements, multiLangManager.GetValue(MultiLangKey.ElementHasWrongElevationResolve), typeof(DeleteElements));
    }

    public InValidElevationResult Post(Document doc, IList<AlignmentData> datas)
    {
        Initialise(doc);

        using (var trans = new TransactionGroup(doc))
        {
            trans.Start($"DeleteInvalidElePreview");
            InValidElevationResult InValidElevationResult = PostWithTrans(datas);
            trans.RollBack();
            return InValidElevationResult;
        }
    }

    private InValidElevationResult PostWithTrans(IList<AlignmentData> datas)
    {
        Autodesk.Revit.DB.FailureMessage fm = default;

        List<ElementId> elementIds = datas.Select(s => s.Element.Id).ToList();

        using (var trans = new Autodesk.Revit.DB.Transaction(_doc))
        {
            trans.Start("CE");
            if (elementIds.Any())
            {
                fm = new Autodesk.Revit.DB.FailureMessage(new Autodesk.Revit.DB.FailureDefinitionId(_guid));
                fm.AddResolution(Autodesk.Revit.DB.FailureResolutionType.DeleteElements,
                    DeleteElements.Create(_doc, elementIds));
                fm.SetFailingElements(elementIds);
            }

            // With no elements, fm is still null and nothing is posted.
            if (fm != null)
                _doc.PostFailure(fm);
            // Failure processing runs during Commit, so a deletion chosen by the user is applied
            // here; any status other than Committed is reported as UnknownState.
            var res = trans.Commit();

            if (!res.Equals(TransactionStatus.Committed))
            {
                return InValidElevationResult.UnknownState;
            }

            return AreAllElementsValid(elementIds)
                ? InValidElevationResult.AllElementsValid
                : InValidElevationResult.HasInvalidElements;
        }
    }

    private bool AreAllElementsValid(List<ElementId> ids)
    {
        // All is true on an empty list, so an empty datas gives AllElementsValid; an id whose
        // element was deleted yields null or an invalid object and counts as invalid.
        return ids.All(x =>
        {
            Element element = _doc.GetElement(x);
            if (element == null)
                return false;
            return element.IsValidObject;
        });
    }
    
    private void Initialise(Document doc)
    {
        _doc = doc;
    }
}
