/*
 * Runs the railing paste for a set of selected walls. It resolves the ids to walls, drops
 * duplicates and hands the walls to RailingBuilder. It copies the builder's results into public
 * lists, then records the created railings in RailingJournalV2 and saves the options. With a null
 * or empty id list the constructor returns at once, and all result lists stay empty.
 */
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using PasteRailing.Storages;

namespace PasteRailing.MainLogic
{
    public class PasteWallRailing
    {
        private readonly WallRailingOptions wallRailingOptions;
        /// <summary>
        /// Each entry holds a created railing and two lists of wall id values; SelectAnnotations
        /// turns these into ElementIds.
        /// </summary>
        public List<(Railing, List<long>, List<long>)> railingsInfo = new List<(Railing, List<long>, List<long>)>();
        public List<ElementId> failedBuildRailing_wall_ids = new List<ElementId>();
        public List<ElementId> zeroRailing_wall_ids = new List<ElementId>();
        public List<ElementId> warning_overlay_railings = new List<ElementId>();

        public PasteWallRailing(List<ElementId> elementIds, WallRailingOptions wallRailingOptions)
        {
            if (!Collections2.IsNotNullOrEmpty(elementIds))
            { 
                return;
            }

            this.wallRailingOptions = wallRailingOptions;

            // Grouping by Id keeps the first wall of each id, so a wall selected twice is built
            // once.
            var walls = elementIds
                .Select(id => wallRailingOptions.Document.GetElement(id) as Wall)
                .GroupBy(wall => wall.Id)
                .Select(group => group.First())
                .ToList();

            var railingBuilder = new RailingBuilder(walls, wallRailingOptions);

            railingsInfo = railingBuilder.createdRailings;
            // Passing the lists through a hash set removes repeated ids. The resulting order is
            // not guaranteed to follow the builder's order.
            failedBuildRailing_wall_ids = railingBuilder.failedWallIds.ToHashSet().ToList();
            zeroRailing_wall_ids = railingBuilder.unhostedIds.ToHashSet().ToList();
            warning_overlay_railings = railingBuilder.overlappingRailingIds;

            // The journal entry and the option save come after the build, so they see the final
            // railingsInfo.
            SelectAnnotations(wallRailingOptions.Document);
            RailingJournalV2.Add(railingsInfo, wallRailingOptions);
            OptionsStorageV2.Save(wallRailingOptions);
        }
        void SelectAnnotations(Document doc)
        {
            railingsInfo.ForEach(pair =>
            {
                var wallids = pair.Item2.Select(num => new ElementId(num)).ToList();
                wallids.AddRange(pair.Item3.Select(num => new ElementId(num)));
            });
        }
    }
}
