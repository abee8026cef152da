/*
 * Shows a dialog asking whether to run the topography assistant; declining returns Succeed and
 * leaves the pairs untouched. On acceptance, each pair of original and area surfaces becomes the
 * area plus a sorted list of borders. These sets are passed to the new-document event, and Proceed
 * returns CloseAndStartTopoSplitter. The borders come from the analyser for the original surface.
 * They are projected to Z = 0, lines shorter than the short-curve tolerance are dropped, empty
 * sets are removed, and the rest goes to the sorter.
 */
namespace InsertCivilData.Entities.TopoExploderPostProcessorNS
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.UI;
    using InsertCivilData.Common;
    using InsertCivilData.Entities.MultilangManagerNS;
    using InsertCivilData.Entities.StartNewDocumentEventNS;
    using InsertCivilData.Entities.TopoBordersDefinerNS;
    using InsertCivilData.Entities.TopoBordersSorterNS;
    using InsertCivilData.IoC;
    using System.Collections.Generic;
    using System.Linq;

    internal class TopoExploderPostProcessor : ITopoExploderPostProcessor
    {
        private readonly ITopoBordersAnalyser _topoBordersAnalyser;
        private readonly IStartNewDocumentEvent _startNewDocumentEvent;
        private readonly ITopoBordersSorter _topoBordersSorter;

        /// <summary>
        /// Counts the pairs handled in the current Proceed call; it is reset at the start and only
        /// incremented.
        /// </summary>
        private int _counter;

        /// <summary>
        /// Initializes a new instance of the <see cref="TopoExploderPostProcessor"/> class.
        /// </summary>
        /// <param name="topoBordersAnalyser">Определитель сетов рёбер и верщин.</param>
        /// <param name="startNewDocumentEvent">Событие запуска обработки нового документа.</param>
        /// <param name="topoBordersSorter">Определитель соответсвий рёбер на контуредомена срезов грунта.</param>
        public TopoExploderPostProcessor(
            ITopoBordersAnalyser topoBordersAnalyser,
            IStartNewDocumentEvent startNewDocumentEvent,
            ITopoBordersSorter topoBordersSorter)
        {
            _topoBordersAnalyser = topoBordersAnalyser;
            _startNewDocumentEvent = startNewDocumentEvent;
            _topoBordersSorter = topoBordersSorter;
        }

        public ViewResult Proceed(IList<(TopographySurface Origin, TopographySurface Area)> pairsOfTopo)
        {
            _counter = 0;
            // The dialog comes before any border work, so a refusal costs no analysis.
            if (!ConfirmTopoAssistant())
            {
                return ViewResult.Succeed;
            }

            var sets = GetSets(pairsOfTopo);
            _startNewDocumentEvent.Raise(sets);

            return ViewResult.CloseAndStartTopoSplitter;
        }

        private IList<(TopographySurface Area, IList<TopoBorder> Borders)> GetSets(IList<(TopographySurface Origin, TopographySurface Area)> pairsOfTopo)
        {
            // ToList runs GetSet for every pair right away, so _counter equals the pair count
            // before Raise is called.
            return pairsOfTopo.Select(GetSet).ToList();
        }

        private (TopographySurface Area, IList<TopoBorder> Borders) GetSet((TopographySurface Origin, TopographySurface Area) pair)
        {
            var borders = _topoBordersAnalyser.GetBorders(pair.Origin);
            var flatBorders = GetFlatBordes(borders);
            var topoBorders = _topoBordersSorter.Sort(flatBorders);

            _counter++;
            return (pair.Area, topoBorders);
        }

        private IList<List<Line>> GetFlatBordes(IList<List<Line>> borders)
        {
            // Sets whose lines were all dropped as too short are removed, so the sorter never gets
            // an empty set.
            return borders.Select(FlatSet).Where(x => x.Any()).ToList();
        }

        private List<Line> FlatSet(List<Line> set)
        {
            return set.Select(FlatLine).Where(x => x != null).ToList();
        }

        private Line FlatLine(Line line)
        {
            // Projects both end points onto Z = 0 and keeps X and Y; e.g. (3, 4, 7) and (3, 4, 9)
            // both become (3, 4, 0).
            var endPoints =
                Enumerable
                    .Range(0, 2)
                    .Select(line.GetEndPoint)
                    .Select(s => new XYZ(s.X, s.Y, 0))
                    .ToList();

            // A vertical line collapses to a point, and a steep one to a tiny segment. Either is
            // returned as null, which FlatSet filters out, instead of being passed to
            // Line.CreateBound.
            if (endPoints[0].DistanceTo(endPoints[1])
                < Data.ShortCurveTolerance)
            {
                return null;
            }

            return Line.CreateBound(endPoints[0], endPoints[1]);
        }

        /// <summary>
        /// Returns true only for the first command link. Picking the manual-split link or closing
        /// the dialog gives false.
        /// </summary>
        private bool ConfirmTopoAssistant()
        {
            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
            var topoAssistant = new TaskDialog(multiLangManager.GetValue(MultiLangKey.TitleTopoAssistant))
            {
                MainInstruction = multiLangManager.GetValue(MultiLangKey.MainInstructionTopoAssistant),
            };

            topoAssistant.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, multiLangManager.GetValue(MultiLangKey.LaunchTopoAssistant));
            topoAssistant.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, multiLangManager.GetValue(MultiLangKey.SplitManualy));
            return topoAssistant.Show().Equals(TaskDialogResult.CommandLink1);
        }
    }
}
