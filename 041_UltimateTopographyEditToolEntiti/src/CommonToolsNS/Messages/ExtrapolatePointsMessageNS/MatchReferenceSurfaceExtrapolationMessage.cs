/*
 * Shows a host warning whose single resolution deletes a throwaway wall type, then reads the
 * user's choice from whether that type still exists afterwards. Initialise registers the warning
 * definition under a fixed id. PostAndCreateFakeElem creates the type and posts the warning inside
 * an inner transaction. It then rolls back the surrounding transaction group, so the type and any
 * deletion are both undone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ExtrapolatePointsMessageNS
{
    internal class MatchReferenceSurfaceExtrapolationMessage
    {
        /// <summary>
        /// A new Guid is built on each access, but always with the same value. This links the
        /// definition registered in Initialise to every failure posted in GetResult.
        /// </summary>
        private Guid _guid => new Guid("87F28343-6553-4F12-A6B1-2FCD42D30377");

        public void Initialise()
        {
            var id = new FailureDefinitionId(_guid);

            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();

            // Registered as a warning with one resolution type, DeleteElements, labelled with the
            // detailed text. The concrete element to delete is supplied later, by each posted
            // failure.
            FailureDefinition.CreateFailureDefinition(id, FailureSeverity.Warning, multiLangManager.GetValue(MultiLangKey.FmvMsReferenceSurfaceExtrapolationDoesNotCoverLevel))
                .AddResolutionType(FailureResolutionType.DeleteElements, multiLangManager.GetValue(MultiLangKey.FmvMsReferenceSurfaceExtrapolationDoesNotCoverLevelDetailed),
                    typeof(DeleteElements));
        }

        public NotCoverResult PostAndCreateFakeElem(Document doc, IList<ElementId> idsToShow)
        {
            // The group wraps the inner transaction. Rolling it back after the result is read
            // discards the duplicated wall type and any deletion the user triggered.
            using (var transGr = new TransactionGroup(doc))
            {
                transGr.Start("fkvtet");

                var result = GetResult(doc, idsToShow);

                transGr.RollBack();

                return result;
            }
        }

        /// <summary>
        /// Opens its own transaction, because duplicating a type and posting a failure both need
        /// one to be open.
        /// </summary>
        private NotCoverResult GetResult(Document doc, IList<ElementId> idsToShow)
        {
            using (var trans = new Transaction(doc))
            {

                trans.Start("fkvtet2");

                // This element exists only so the resolution has something to delete. Whether it
                // survives the commit is the signal read below.
                var elemToDelete = CreateElemToDelete(doc);

                var id = elemToDelete.Id;

                var fail = new FailureMessage(new FailureDefinitionId(_guid));

                fail.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(doc, elemToDelete.Id));

                // An empty list skips SetFailingElements, so the warning then highlights no
                // elements.
                if (idsToShow.Any())
                    fail.SetFailingElements(idsToShow);

                doc.PostFailure(fail);

                // Committing hands the posted failure to the host, which shows the dialog.
                trans.Commit();

                // If the throwaway element still exists the user did not take the delete option,
                // giving the partial result; otherwise, or when the commit did not succeed, the full
                // not-covered result.
                return IsIdValid(doc, id) ? NotCoverResult.NomatchForSomePoints : NotCoverResult.FullNotCovered;
            }
        }

        /// <summary>
        /// Returns false when the id no longer resolves to an element, or when the element it
        /// resolves to is no longer valid, as after the resolution deleted it.
        /// </summary>
        private bool IsIdValid(Document doc, ElementId id)
        {
            var elem = doc.GetElement(id);
            if (elem == null)
                return false;

            return elem.IsValidObject;
        }

        /// <summary>
        /// Duplicates the first wall type the collector returns, under a name no existing wall type
        /// uses.
        /// </summary>
        public Element CreateElemToDelete(Document doc)
        {
            var wallTypes = new FilteredElementCollector(doc).OfClass(typeof(WallType)).ToElements();
            var defType = (WallType) wallTypes.FirstOrDefault();
            var allWallTypeNames = wallTypes.Select(s => s.Name).ToList();
            var newName = CreateUniqueName(TemplateConstants.DefaultWallTypeName, allWallTypeNames);
            return defType.Duplicate(newName);
        }

        /// <summary>
        /// Names are compared ignoring case under the current culture. Example: if the base name
        /// and "base 1" are both taken, the base name fails the first check, suffix 1 clashes, and
        /// "base 2" is returned. Suffixes run from 1 to 1000.
        /// </summary>
        private string CreateUniqueName(string baseName, List<string> currentNames)
        {
            if (currentNames.Any(x => x.Equals(baseName, StringComparison.CurrentCultureIgnoreCase)) == false)
                return baseName;

            return Enumerable.Range(1, 1000)
                .Select(s => $"{baseName} {s}")
                .FirstOrDefault(x => currentNames.Any(y => y.Equals(x, StringComparison.CurrentCultureIgnoreCase)) == false);
        }
    }
}
