/*
 * Posts an error that blocks editing a toposolid sketch, offering one resolution that deletes a
 * freshly duplicated wall type. Initialise registers the error definition under a fixed id.
 * PostAndCreateFakeElem then needs an open transaction from its caller, since it duplicates a type
 * and posts the failure without opening one itself.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.MessageAttemptToModifyToposolidSketchNS
{
    internal class MessageAttemptToModifyToposolidSketch : IMessageAttemptToModifyToposolidSketch
    {
        /// <summary>
        /// Same value on every access. It ties the definition registered in Initialise to each
        /// failure posted below.
        /// </summary>
        private Guid _guid => new Guid("07F0BC03-9F5F-425D-9512-0BBAFD456F15");

        public void Initialise()
        {
            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();

            var msg = multiLangManager.GetValue(MultiLangKey.FmvCantEditToposolidSketch);
            var resolution = multiLangManager.GetValue(MultiLangKey.ProceedForFmvCantEditToposolidSketch);

            // With Error severity the failure cannot be passed over like a warning. Its one
            // resolution, labelled with the proceed text, deletes whatever element the posted
            // failure names.
            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(_guid), FailureSeverity.Error, msg)
                 .AddResolutionType(FailureResolutionType.DeleteElements, resolution, typeof(DeleteElements));
        }

        /// <summary>
        /// Unlike the extrapolation message, this sets no failing elements and reads nothing back
        /// after posting.
        /// </summary>
        public void PostAndCreateFakeElem(Document doc)
        {
            var elemToDelete = CreateElemToDelete(doc);

            var fail = new FailureMessage(new FailureDefinitionId(_guid));

            fail.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(doc, elemToDelete.Id));

            doc.PostFailure(fail);
        }

        /// <summary>
        /// Duplicates the first wall type the collector returns, under a name that no current wall
        /// type uses.
        /// </summary>
        public Element CreateElemToDelete(Document doc)
        {
            var wallTypes = new FilteredElementCollector(doc).OfClass(typeof(WallType)).ToElements();
            var defType = (WallType)wallTypes.FirstOrDefault();
            var allWallTypeNames = wallTypes.Select(s => s.Name).ToList();
            var newName = CreateUniqueName(TemplateConstants.DefaultWallTypeName, allWallTypeNames);
            return defType.Duplicate(newName);
        }

        /// <summary>
        /// Comparison ignores case under the current culture. Example: if the base name and "base
        /// 1" exist, "base 2" is returned, since suffixes are tried in order from 1 to 1000.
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
