/*
 * Posts an error about openings that cannot be rebuilt and highlights the given elements. Init
 * registers the definition with a delete-elements resolution. Post duplicates the document's first
 * wall type under an unused name and offers only that new type to the resolution. Choosing the
 * resolution therefore deletes the throwaway type, not the highlighted elements.
 */
using System;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;
using Autodesk.Revit.DB;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CanNotRebuildOpeningsMessageNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class CanNotRebuildOpeningsMessage : ICanNotRebuildOpeningsMessage
    {
        private Guid _guid= new Guid("18635F84-3F27-4AB7-9433-FCB21599D080");
        public void Init()
        {
            IMultiLangManager lang = IoCContainer.ResolveMain<IMultiLangManager>();
            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(_guid), FailureSeverity.Error, lang.GetValue(MultiLangKey.CanNotRebuildOpeningsErrorMessage))
    .AddResolutionType(FailureResolutionType.DeleteElements, lang.GetValue(MultiLangKey.CanNotRebuildOpeningsEraseBrokenHoles), typeof(DeleteElements));
        }

        public void Post(Document doc, System.Collections.Generic.IList<ElementId> idsToHighlight)
        {
            // Duplicating a type changes the document, so Post needs a started transaction.
            Element typeId = CreateElemToDelete(doc); 

            FailureMessage failure = new FailureMessage(new FailureDefinitionId(_guid));

            failure.SetFailingElements(idsToHighlight);

            failure.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(doc, typeId.Id));

            doc.PostFailure(failure);
        }

        private Element CreateElemToDelete(Document doc)
        {
            var collector = new FilteredElementCollector(doc);
            var typeCollection = collector.OfClass(typeof(WallType))
                                            .ToElements();

            // With no wall types in the document this is null, and Duplicate then throws.
            var type = (WallType)typeCollection.FirstOrDefault();
            var currentTypeNames = typeCollection.Select(s => s.Name).ToList();
            var newTypeName = CreateUniqueName("Topography_InvalidOpeningFilledWallToDelete", currentTypeNames);

            return type.Duplicate(newTypeName);

        }

        private string CreateUniqueName(string baseName, System.Collections.Generic.List<string> currentNames)
        {
            // Names are compared ignoring case. The base name is used as-is when no existing name
            // matches it.
            if (currentNames.All(x => !x.Equals(baseName, StringComparison.OrdinalIgnoreCase)))
                return baseName;
            // Tries "name (0)" through "name (92)" and returns the first one that is free. For
            // example, if "name" and "name (0)" exist, the result is "name (1)". If all 93 are
            // taken, the result is null.
            return Enumerable.Range(0, 93)
                 .Select(s => $"{baseName} ({s})")
                 .FirstOrDefault(x => currentNames.All(y => !y.Equals(x, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
