/*
 * Pulls the elements given by id onto the surface of the supplied meshes by changing the
 * elevations of their slab shape vertices and adding new shape points. Align runs a fixed
 * sequence: it saves dimensions and tags, optionally resets shapes in a committed transaction, and
 * builds per-element AlignmentData inside a transaction that is always rolled back. It then
 * filters that data by the user's answer about negative offsets, applies it in one committed
 * transaction, and puts the dimensions back. Points are projected through the injected points
 * aligner, which is bound to the mesh top faces, with R-trees of flattened topography borders and
 * of shape vertices. Several Revit members are reached through reflection: shape editor access,
 * AddPoints/AddPoint, Dispose and a non-public vertex id. The code falls back or skips the call
 * when one of them is absent.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RTree;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Entities.CommonToolsNS.BorderEdgeAnalyserNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.DimentionAndTagsCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.PublicAlignerFailureProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS.Messages.PublicPointsAlignerMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopographyTopFacesDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.PublicAlignerLoggerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.PointsAlignerNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.StaticClasses.PublicAlignerNS;
using UltimateTopographyEditTool.Tools;
using Curve = Autodesk.Revit.DB.Curve;

namespace UltimateTopographyEditTool.Entities.PublicAlignerNS
{
    internal class PublicAligner : IPublicAligner
    {
        /// <summary>
        /// Initialised with the mesh top faces in GetAlignmentDatas and used there for vertices,
        /// border points and crease crossings; that method disposes it when it returns.
        /// </summary>
        private readonly IPointsAligner _pointsAligner;
        private readonly IRectangleCreator _rectangleCreator;
        private readonly ITopoBordersAnalyser _topoBordersAnalyser;
        private readonly ITopographyTopFacesDefiner _topographyTopFacesDefiner;
        /// <summary>
        /// Collapses the merged candidate points in GetNewPoints that lie within _tolerance of each
        /// other.
        /// </summary>
        private readonly IRTreeXYZComparer _rTreeXyzComparer;
        private readonly IPublicPointsAlignerMessage _publicPointsAlignerMessage;
        /// <summary>
        /// Holds the progress steps; its timer is paused while the user answers the negative-offset
        /// message.
        /// </summary>
        private readonly IPublicAlignerLogger _newLogger;
        private readonly IBorderEdgeAnalyser _borderEdgeAnalyser;
        private readonly IPublicAlignerFailureProcessor _publicAlignerFailureProcessor;
        /// <summary>
        /// Keeps dimensions and tags between SaveDimensions and ReturnDimensions; its dictionary is
        /// reset at the start of each Align call.
        /// </summary>
        private readonly IDimensionAndTagsCopier _dimensionAndTagsCopier;

        /// <summary>
        /// Set by Init; every transaction and GetElement call uses it, so Init must run before any
        /// other helper.
        /// </summary>
        private Document _doc;
        private UIApplication _uiApp;
        /// <summary>
        /// Shared tolerance: the R-tree query size and nearest-vertex cap in GetByTree, point
        /// deduplication in GetNewPoints, end-point exclusion in GetIntersectionPoints and the
        /// AlignmentData.GetValidValues pass.
        /// </summary>
        private double _tolerance = 5.0.ToInches();

        public PublicAligner(
            IPointsAligner pointsAligner, 
            IRectangleCreator rectangleCreator, 
            ITopoBordersAnalyser topoBordersAnalyser, 
            ITopographyTopFacesDefiner topographyTopFacesDefiner, 
            IRTreeXYZComparer rTreeXyzComparer, 
            IPublicPointsAlignerMessage publicPointsAlignerMessage, 
            IPublicAlignerLogger newLogger, 
            IBorderEdgeAnalyser borderEdgeAnalyser, 
            IPublicAlignerFailureProcessor publicAlignerFailureProcessor, 
            IDimensionAndTagsCopier dimensionAndTagsCopier)
        {
            _pointsAligner = pointsAligner;
            _rectangleCreator = rectangleCreator;
            _topoBordersAnalyser = topoBordersAnalyser;
            _topographyTopFacesDefiner = topographyTopFacesDefiner;
            _rTreeXyzComparer = rTreeXyzComparer;
            _publicPointsAlignerMessage = publicPointsAlignerMessage;
            _newLogger = newLogger;
            _borderEdgeAnalyser = borderEdgeAnalyser;
            _publicAlignerFailureProcessor = publicAlignerFailureProcessor;
            _dimensionAndTagsCopier = dimensionAndTagsCopier;
        }


        /// <summary>
        /// Dimensions are saved and, when the settings ask for it, the shapes reset before the
        /// alignment data is read; the data the user excludes or cancels is not modified, and the
        /// saved dimensions are put back at the end.
        /// </summary>
        public void Align(UIApplication uiApp, IList<ElementId> ids, IList<Mesh> meshes, AlignSettings alignSettings)
        {
            // Invalid input returns before Init and StartLogger, so nothing is logged and the
            // document is untouched.
            if (!IsDataValid(uiApp, ids, meshes, alignSettings))
                return;
            Init(uiApp);
            StartLogger(alignSettings.ProgressBarTitle);
            try
            {
                // Captured before any shape change, including the optional reset.
                SaveDimensions(ids);
                // The reset is committed on its own, so the load transaction that follows reads
                // the reset shapes.
                if (alignSettings.ResetShape)
                    ResetShapes(ids);
                // The data is computed in a rolled-back transaction; CheckDataForElevation may ask
                // the user and returns an empty list on cancel.
                var finalData = CheckDataForElevation(GetAlignmentDatasWithTrans(ids, alignSettings, meshes));
                if (finalData.Any())
                    ModifyElements(finalData);
                // Runs even when nothing was modified, because the optional reset alone may have
                // changed the shapes.
                ReturnDimensions(ids);
            }
            finally
            {
                // Once the logger is started, Close runs on both success and exception.
                _newLogger.Close();
            }
        }


        private void SaveDimensions(IList<ElementId> ids)
        {
            // Cleared first so dimensions recorded by an earlier Align call are not returned to
            // these elements.
            _dimensionAndTagsCopier.ResetDictionary();
            _dimensionAndTagsCopier.GetDimensionFromElements(_doc, ids);
        }


        private void ReturnDimensions(IList<ElementId> ids)
        {
            // SetDimensionsBack changes the document, so it needs its own transaction after the
            // modification transaction has committed.
            using (var tr = new Transaction(_doc, "ReturnDimensions"))
            {
                tr.Start();
                _dimensionAndTagsCopier.SetDimensionsBack(_doc, ids);
                tr.Commit();
            }
        }


        private void ResetShapes(IList<ElementId> ids)
        {
            using var tr = new Transaction(_doc);
            // The failure processor gets the transaction before Start, the same order
            // ModifyElements uses.
            _publicAlignerFailureProcessor.Set(tr);
            tr.Start("ResetShapes");

            // Elements without a shape editor are skipped inside ResetShapeForElementId.
            foreach (var id in ids) 
                ResetShapeForElementId(id);

            tr.Commit();
        }


        private void ResetShapeForElementId(ElementId id)
        {
            var slabShapeEditor = GetSlabeShapeEditor(id);
            if (slabShapeEditor is null) 
                return;
            // ResetSlabShape needs an enabled editor; Enable also regenerates when it switches the
            // editor on.
            Enable(slabShapeEditor);
            slabShapeEditor.ResetSlabShape();
        }


        void StartLogger(string title)
        {
            _newLogger.Init(_uiApp, title);
        }


        void ModifyElements(IList<AlignmentData> finalData)
        {
            // The step total is the element count, with one sub-step per ModifyElement call.
            var step = _newLogger.StartNewStep("ModifyElements", finalData.Count);
            using var tr = new Transaction(_doc);
            _publicAlignerFailureProcessor.Set(tr);


            // Every element changes in this one transaction. If any ModifyElement throws, the
            // transaction is disposed without Commit, which rolls back all elements.
            tr.Start("RtmBeginning");
            foreach (var data in finalData) 
                ModifyElement(data);

            tr.Commit();
            _newLogger.FinishStep(step);
        }


        void RestoreDimensions(AlignmentData alignmentData)
        {

        }


        void ModifyElement(AlignmentData alignmentData)
        {
            var step = _newLogger.StartNewStep();
            // This is null for an element without a shape editor. Enable then throws, and the
            // finally block still closes the step because Dispose ignores null.
            var slabeShapeEditor = GetSlabeShapeEditor(alignmentData.Element.Id);
            try
            {
                Enable(slabeShapeEditor);
                // Read once, before the optional global shift, and reused by OffsetPoints
                // afterwards.
                var slabShapeVectexes = GetVertexes(slabeShapeEditor);
                // The value is nullable; a null or non-negative offset skips the global shift.
                var offset = alignmentData.AdditionalOffset();
                
                // A negative offset only reaches this point when the user chose AdjustOffset,
                // because Exclude and Cancel both remove such data.
                if (offset < 0)
                {
                    alignmentData.AddAditionalOffset();
                    OffsetAllPoints(slabeShapeEditor, slabShapeVectexes, alignmentData);
                    // Regenerates so the shifted vertices take effect before the targeted
                    // elevations and the new points are applied.
                    _doc.Regenerate();
                }

                OffsetPoints(slabeShapeEditor, alignmentData, slabShapeVectexes);

                // New points are added last, after all vertex elevations are set.
                AddNewPoints(slabeShapeEditor, alignmentData);
            }
            finally
            {
                Dispose(slabeShapeEditor);
                _newLogger.FinishStep(step);
            }
        }


        private void Dispose(SlabShapeEditor slabeShapeEditor)
        {
            // Null-safe so that finally blocks can call it when no editor was found.
            if (slabeShapeEditor is null)
                return;
            // Looked up by reflection, so Dispose is called only when SlabShapeEditor exposes a
            // public instance Dispose; otherwise nothing happens.
            var dispose = typeof(SlabShapeEditor).GetMethod("Dispose", BindingFlags.Instance | BindingFlags.Public);
            if (dispose is null)
                return;
            dispose.Invoke(slabeShapeEditor, new object[]{});
        }


        private void AddNewPoints(SlabShapeEditor slabeShapeEditor, AlignmentData alignmentData)
        {
            // AddPoints, when it exists, takes the whole list at once; otherwise points go one by
            // one through AddPoint.
            var pluralAddMethod = GetPluralAddMethod();
            if (pluralAddMethod != null)
            {
                AddPlural(slabeShapeEditor, alignmentData, pluralAddMethod);
                return;
            }

            AddSingle(slabeShapeEditor, alignmentData);
        }


        private void AddSingle(SlabShapeEditor slabeShapeEditor, AlignmentData alignmentData)
        {
            // AddPoint is assumed to exist whenever AddPoints does not. Each point is a separate
            // call, so a failing point throws out of the loop and out of the modification
            // transaction.
            var singleAddPointMesthod = GetSingleAddPointMesthod();
            foreach (var xyz in alignmentData.NewPoints) 
                singleAddPointMesthod.Invoke(slabeShapeEditor, new object[]{xyz});
        }


        private MethodInfo GetSingleAddPointMesthod()
        {
            return typeof(SlabShapeEditor).GetMethod("AddPoint", BindingFlags.Instance | BindingFlags.Public);
        }


        private void AddPlural(SlabShapeEditor slabeShapeEditor, AlignmentData alignmentData, System.Reflection.MethodInfo pluralAddMethod)
        {
            // A copy, so trimming it after failures leaves alignmentData.NewPoints unchanged.
            var points = alignmentData.NewPoints.ToList();
            // AddPoints is called again on the remaining points after each reported failure. The
            // loop stops when a call succeeds, when no index can be read, or when nothing is left.
            while (points.Any())
            {
                try
                {
                    pluralAddMethod.Invoke(slabeShapeEditor, new object[]{points});
                }
                catch (System.Exception e)
                {
                    // Reflection wraps the API exception in a TargetInvocationException, so the
                    // inner message is parsed when there is one.
                    var index = GetIndexFromException((e.InnerException ?? e).Message);
                    if (index is null)
                        return;
                    // A failure on the last point leaves nothing to retry.
                    if (index.Value + 1 > points.Count - 1)
                        return;
                    // Keeps the points after the failed one, a count of points.Count minus index
                    // minus 1. Example: with 10 points failing at index 3, this is GetRange(4, 6),
                    // points 4 to 9, which are numbered from 0 on the next attempt.
                    points = points.GetRange(index.Value + 1, points.Count - 1 - (index.Value + 1) + 1);
                    continue;
                }

                // A successful call ends the loop.
                break;
            }
        }


        private int? GetIndexFromException(string message)
        {
            // Returns the first space-separated word after the exact token "index", parsed as an
            // int. For "failed at index 3 here" the result is 3. "index 3." gives null because
            // "3." does not parse, and so does a message that ends with "index".
            var split = message.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries).ToList();
            var indexPart = split.FirstOrDefault(x => x.Equals("index"));
            if (indexPart is null)
                return null;
            var index = split.IndexOf(indexPart) + 1;
            if (index > split.Count - 1)
                return null;
            if (!int.TryParse(split[index], out var i))
                return null;
            return i;
        }


        private MethodInfo GetPluralAddMethod()
        {
            return typeof(SlabShapeEditor).GetMethod("AddPoints", BindingFlags.Instance | BindingFlags.Public);
        }


        void OffsetPoints(SlabShapeEditor slabeShapeEditor, AlignmentData alignmentData, IList<SlabShapeVertex> slabShapeVertices)
        {
            // ChangePointsElevation subtracts the base elevation, turning the absolute target
            // elevations into offsets.
            var baseElevation = alignmentData.GetBaseElevation();
            // The result is index-aligned with ChangePointsData; in the tree path, entries with no
            // matching vertex are null.
            var changedVertices = GetVertxesToChangeElvation(alignmentData, slabShapeVertices);
            var elevationsData = alignmentData.ChangePointsData;
            var finalElevations = elevationsData.Select(s => s.NewElevation).ToList();
            ChangePointsElevation(slabeShapeEditor, changedVertices, finalElevations, baseElevation);
        }


        IList<SlabShapeVertex> GetVertxesToChangeElvation(AlignmentData alignmentData, IList<SlabShapeVertex> slabShapeVertices)
        {
            // When the non-public vertex id exists, vertices match exactly by id; otherwise they
            // match by nearest position.
            if (IsPrivateIdPropertyExist())
                return GetById(alignmentData, slabShapeVertices);
            return GetByTree(alignmentData, slabShapeVertices);
        }


        /// <summary>
        /// The rectangle query narrows the candidates, then the nearest vertex closer than three
        /// tolerances wins. With the 5-inch tolerance, that cap is 15 inches. Change points with no
        /// such vertex get a null entry, so the result stays in step with the change points.
        /// </summary>
        IList<SlabShapeVertex> GetByTree(AlignmentData alignmentData, IList<SlabShapeVertex> slabShapeVertices)
        {
            var result = new List<SlabShapeVertex>();
            var tree = _rectangleCreator.GetTree(slabShapeVertices, _tolerance);
            foreach (var changeElevationData in alignmentData.ChangePointsData)
            {
                var rect = _rectangleCreator.GetRectangle(changeElevationData.CurrentPoint, _tolerance);
                var slabShapeVertex = tree.Intersects(rect)
                    .Where(x => x.Position.DistanceTo(changeElevationData.CurrentPoint) <
                                _tolerance * 3)
                    .OrderBy(x => x.Position.DistanceTo(changeElevationData.CurrentPoint))
                    .FirstOrDefault();
                if (slabShapeVertex is null)
                {
                    result.Add(null);
                    continue;
                }
                result.Add(slabShapeVertex);
            }

            return result;
        }


        IList<SlabShapeVertex> GetById(AlignmentData alignmentData, IList<SlabShapeVertex> slabShapeVertices)
        {
            // The ids were read during the load transaction and are looked up among the vertices
            // read in ModifyElement. ToDictionary throws on duplicate ids, and the indexer throws
            // when a change point's id is missing. The result follows the order of
            // ChangePointsData.
            var dict = slabShapeVertices.ToDictionary(GetVertexId, s => s);
            return alignmentData.ChangePointsData.Select(s => dict[s.VertexId]).ToList();
        }


        private bool IsPrivateIdPropertyExist()
        {
            // GetVertexId reads this same property by this exact name.
            var idProperty = typeof(SlabShapeVertex).GetProperty("PrivateIdForSwapping", BindingFlags.Instance | BindingFlags.NonPublic);
            return idProperty != null;
        }


        private void OffsetAllPoints(SlabShapeEditor slabeShapeEditor, IList<SlabShapeVertex> slabShapeVertices,
            AlignmentData data)
        {
            var baseElevation = data.GetBaseElevation();
            var additionalOffset = data.AdditionalOffset();
            // Each vertex's new absolute Z is its Z minus AdditionalOffset(), read after
            // AddAditionalOffset has run; .Value is needed because the offset is nullable.
            // Example: an offset of -2 with Z 10 gives 12, and with base elevation 3,
            // ModifySubElement receives 9.
            var finalElevations = slabShapeVertices.Select(s => s.Position.Z - additionalOffset)
                .Select(s => s.Value).ToList();
            ChangePointsElevation(slabeShapeEditor, slabShapeVertices, finalElevations, baseElevation);
        }


        void ChangePointsElevation(SlabShapeEditor slabeShapeEditor, IList<SlabShapeVertex> slabShapeVertices, List<double> finalElevations, double baseElevation)
        {
            // finalElevations must be index-aligned with slabShapeVertices and at least as long.
            // Example: a new elevation of 105.5 with base 100 passes 5.5.
            for (var index = 0; index < slabShapeVertices.Count; index++)
            {
                var slabShapeVertex = slabShapeVertices[index];
                // A null entry means no vertex matched that change point; skipping it keeps the
                // remaining indexes aligned.
                if (slabShapeVertex is null)
                    continue;
                slabeShapeEditor.ModifySubElement(slabShapeVertex, finalElevations[index] - baseElevation);
            }
        }


        IList<AlignmentData> CheckDataForElevation(IList<AlignmentData> alignmentData)
        {
            var datasWithInvalidOffsets =
                alignmentData.Where(x => x.AdditionalOffset() < 0.0.ToInches()).ToList();
            if (!datasWithInvalidOffsets.Any())
                return alignmentData;
            // The user is asked once, about all such data together.
            var messageResult = ShowMessage(datasWithInvalidOffsets);
            switch (messageResult)
            {
                case InValidElevationResult.Cancel:
                    // Cancel drops everything, so Align skips ModifyElements but still returns the
                    // dimensions.
                    return new List<AlignmentData>();
                case InValidElevationResult.AdjustOffset:
                    // Keeps the negative offsets; ModifyElement then shifts all vertices first.
                    return alignmentData;
                case InValidElevationResult.Exclude:
                    // Removes exactly the entries the filter found, because they are the same
                    // instances from this list.
                    return alignmentData.Except(datasWithInvalidOffsets).ToList();
            }

            // Reached only for a result value other than the three handled above.
            throw new ArgumentOutOfRangeException();
        }


        private InValidElevationResult ShowMessage(IList<AlignmentData> datasWithInvalidOffsets)
        {
            // The timer is paused so time spent on the prompt is not counted; ContinueTimer runs
            // even if Post throws.
            _newLogger.StopTimer();
            try
            {
                return _publicPointsAlignerMessage.Post(_doc, datasWithInvalidOffsets);
            }
            finally
            {
                _newLogger.ContinueTimer();
            }
        }


        IList<AlignmentData> GetAlignmentDatasWithTrans(IList<ElementId> ids, AlignSettings alignSettings, IList<Mesh> meshes)
        {
            var step = _newLogger.StartNewStep("GetAlignmentDatasWithTrans", ids.Count);
            using var tr = new Transaction(_doc);
            // The transaction lets shape editors be enabled and the document regenerated while
            // reading. RollBack in finally discards those changes on both success and error.
            tr.Start("Load data");
            IList<AlignmentData> result;
            try
            {
                result = GetAlignmentDatas(ids, meshes);
                // The order is settings first, then GetValidValues with _tolerance, then the
                // IsValid filter.
                SetSettings(result, alignSettings);
                GetValidValues(result);
                // Filtered again, so data that no longer passes after GetValidValues is dropped.
                return result.Where(x => x.IsValid()).ToList();
            }
            finally
            {
                tr.RollBack();
                _newLogger.FinishStep(step);
            }
        }


        private void GetValidValues(IList<AlignmentData> alignmentDatas)
        {
            foreach (var alignmentData in alignmentDatas)
                alignmentData.GetValidValues(_tolerance);
        }


        private void SetSettings(IList<AlignmentData> alignmentDatas, AlignSettings alignSettings)
        {
            foreach (var alignmentData in alignmentDatas)
                alignmentData.SetSettings(alignSettings);
        }


        IList<AlignmentData> GetAlignmentDatas(IList<ElementId> ids, IList<Mesh> meshes)
        {
            // Every mesh vertex is a candidate reference point, with no deduplication across
            // meshes.
            var pointsFromReference = GetPointsFromMeshes(meshes);
            var facesFromFacetedMeshes = CreateFacesFromMeshes(meshes);
            var bordersTree = GetFlatBorersTree(meshes);
            // The injected aligner is disposed when this method returns; the ToList below
            // processes every element before that happens.
            using var pointsAligner = _pointsAligner;
            // Must be bound to the mesh faces before GetAlignmentDataForElement uses it.
            _pointsAligner.Init(facesFromFacetedMeshes);
            // Elements without an editor produce invalid data and are dropped here.
            var result = ids.Select(s => GetAlignmentDataForElement(s, bordersTree, pointsFromReference))
                .Where(x => x.IsValid()).ToList();
            return result;
        }


        private IList<Face> CreateFacesFromMeshes(IList<Mesh> meshes)
        {
            return meshes.SelectMany(s=>_topographyTopFacesDefiner.Get(s)).ToList();
        }


        private IList<XYZ> GetPointsFromMeshes(IList<Mesh> meshes)
        {
            return meshes.SelectMany(s => s.Vertices).ToList();
        }


        RTree<Curve> GetFlatBorersTree(IList<Mesh> meshes)
        {
            var borderCurves = meshes.SelectMany(s => _topoBordersAnalyser.GetAllCurves(s)).ToList();
            // Curves are flattened so intersections are tested in plan; curves that FlatCurve
            // turns into null are dropped.
            var flatBorederCurves = borderCurves.Select(s => s.FlatCurve()).Where(x => x != null).ToList();
            // Indexed with a 0.1.ToInches() value rather than _tolerance.
            return _rectangleCreator.GetTree(flatBorederCurves, 0.1.ToInches());
        }


        private AlignmentData GetAlignmentDataForElement(ElementId id, RTree<Curve> bordersTree, IList<XYZ> pointsFromReference)
        {
            var step = _newLogger.StartNewStep();
            Element element = null;
            IList<SlabShapeVertex> currentVertexes = null;
            IList<ChangeElevationData> data = null;
            IList<XYZ> newPoints = null;
            AlignmentData result = null;
            var editor = GetSlabeShapeEditor(id);
            if (editor is null)
                return AlignmentData.GetInvalid();
            try
            {
                // This runs inside the load transaction, so enabling the editor here is rolled
                // back later.
                Enable(editor);
                element = _doc.GetElement(id);
                currentVertexes = GetVertexes(editor);
                data = GetChangePointsData(currentVertexes);
                // New points come from the editor as enabled, from the element's top faces and
                // from its border edges.
                newPoints = GetNewPoints(editor, bordersTree, pointsFromReference, element);
                result = new AlignmentData(element, newPoints, data);
            }
            finally
            {
                Dispose(editor);
                _newLogger.FinishStep(step);
            }
            return result;
        }


        IList<XYZ> GetNewPoints(SlabShapeEditor slabShapeEditor, RTree<Curve> bordersTree, IList<XYZ> pointsFromReference, Element element)
        {
            var edgeIntersectionPoints = GetEdgeIntersectionPoints(slabShapeEditor, bordersTree);
            var pointsFromRef = GetNewPointsFromReference(element, pointsFromReference);
            var pointsFromBorder = GetNewPointsFromBorder(element);
            // Three sources are merged: crease and border crossings, mesh vertices that lie over
            // the element, and the element's own border edges. Points within _tolerance of each
            // other are then collapsed.
            var mergedList = edgeIntersectionPoints.Concat(pointsFromRef).Concat(pointsFromBorder).ToList();
            return _rTreeXyzComparer.InitialiseAndDistinct(mergedList, _tolerance);
        }


        IList<XYZ> GetNewPointsFromBorder(Element element)
        {
            var borders = GetBorders(element);
            // Tessellation includes curve end points, so shared corners appear twice until
            // GetNewPoints deduplicates them.
            var points = borders.SelectMany(s => s.Tessellate()).ToList();
            var aligned = _pointsAligner.Align(points);
            // Keeps the tessellated X and Y with Z from the aligner; positions for which the
            // aligner returned null are dropped.
            return aligned.Select((s, index) => new{s, index}).Where(x => x.s.HasValue)
                .Select(s => new XYZ(points[s.index].X, points[s.index].Y, s.s.Value)).ToList();
        }


        IList<Curve> GetBorders(Element element)
        {
            if (element is not HostObject hostObject)
                return new List<Curve>();
            var edges = _borderEdgeAnalyser.GetEdges(hostObject);
            return edges.Select(s=>s.AsCurve()).ToList();
        }


        IList<XYZ> GetNewPointsFromReference(Element element, IList<XYZ> pointsFromReference)
        {
            var topFaces = GetTopFacesFromElement(element);
            // A separate aligner from the container projects onto the element's own top faces,
            // while _pointsAligner stays bound to the mesh faces.
            var pointsAligner = IoCContainer.ResolveMain<IPointsAligner>();
            var elevations = pointsAligner.Align(pointsFromReference, topFaces);
            // Keeps the mesh vertex unchanged, including its own Z; only points that project onto
            // the element's top faces remain.
            return pointsFromReference.Where((x, index) => elevations[index] != null).ToList();
        }


        IList<Face> GetTopFacesFromElement(Element element)
        {
            if (element is not HostObject hostObject)
                return new List<Face>();
            // GetTopFaces returns references; each is resolved to its geometry, and results that
            // are not a Face are dropped.
            return HostObjectUtils.GetTopFaces(hostObject).Select(s => hostObject.GetGeometryObjectFromReference(s))
                .OfType<Face>().ToList();
        }


        IList<XYZ> GetEdgeIntersectionPoints(SlabShapeEditor slabShapeEditor, RTree<Curve> bordersTree)
        {
            var creases = GetCreases(slabShapeEditor);
            // Creases are flattened like the borders, so crossings are found in plan.
            var flatCurves = creases.Select(UltimateTopographyEditTool.Tools.GeomUtils.FlatCurve).Where(x => x != null).ToList();
            var interPoints = GetInterPoints(flatCurves, bordersTree);
            var aligned = _pointsAligner.Align(interPoints);

            // Crossings take Z from the mesh faces; crossings the aligner cannot project are
            // dropped.
            return aligned.Select((s, index) => new { s, index }).Where(x => x.s.HasValue)
                .Select(s => new XYZ(interPoints[s.index].X, interPoints[s.index].Y, s.s.Value)).ToList();
        }


        IList<XYZ> GetInterPoints(List<Curve> flatCurves, RTree<Curve> bordersTree)
        {
            var result = new List<XYZ>();
            foreach (var flatCurve in flatCurves)
            {
                // The crease's rectangle limits intersection tests to borders whose tree
                // rectangles overlap it.
                var rect = _rectangleCreator.GetRectangle(flatCurve);
                var curves = bordersTree.Intersects(rect);
                var points = curves
                    .SelectMany(s => GetIntersectionPoints(flatCurve, s)).ToList();
                result.AddRange(points);
            }

            return result;
        }


        IList<XYZ> GetIntersectionPoints(Curve flatCurve, Curve curve)
        {
            var intersection = flatCurve.Intersect(curve, out var array);
            // Only Overlap produces points; any other comparison result yields an empty list.
            if (!intersection.Equals(SetComparisonResult.Overlap))
                return new List<XYZ>();

            var endPoints = GetEndPoints(flatCurve).Concat(GetEndPoints(curve)).ToList();
            // Crossings within _tolerance of any of the four end points are dropped, so curves
            // that meet at an end add no point.
            return array.Cast<IntersectionResult>().Select(s => s.XYZPoint).Where(x => endPoints.All(y=>y.DistanceTo(x) > _tolerance)).ToList();
        }


        IList<XYZ> GetEndPoints(Curve curve)
        {
            // Parameters 0 and 1 are the start and end of the curve.
            return Enumerable.Range(0, 2).Select(curve.GetEndPoint).ToList();
        }


        IList<Curve> GetCreases(SlabShapeEditor slabShapeEditor)
        {
            return slabShapeEditor.SlabShapeCreases.Cast<SlabShapeCrease>().Select(s =>
            {
                // A GetCurve failure is swallowed for that crease, so one bad crease does not stop
                // the element.
                try
                {
                    return s.GetCurve();
                }
                catch
                {
                    return null;
                }
            }).Where(x => x != null).ToList();
        }


        IList<ChangeElevationData> GetChangePointsData(IList<SlabShapeVertex> currentVertexes)
        {
            var points = currentVertexes.Select(s=>s.Position).ToList();
            // Each vertex is projected onto the mesh faces; null means no face lies under it.
            var aligned = _pointsAligner.Align(points);

            // Change data is created only for projected vertices, holding the vertex id, the
            // current position and the new elevation.
            return aligned.Select((s, index) => new { s, index })
                .Where(x => x.s.HasValue)
                .Select(s => new ChangeElevationData(GetVertexId(currentVertexes[s.index]),
                    currentVertexes[s.index].Position, s.s.Value)).ToList();
        }


        private int GetVertexId(SlabShapeVertex currentVertex)
        {
            // Returns -1 when the property is missing or null; those ids are never looked up,
            // because GetVertxesToChangeElvation then uses the tree.
            var property = typeof(SlabShapeVertex).GetProperty("PrivateIdForSwapping", BindingFlags.Instance | BindingFlags.NonPublic);
            var getMethod = property?.GetMethod;
            var value = getMethod?.Invoke(currentVertex, new object[]{});
            if (value is null)
                return -1;
            return Convert.ToInt32(value);
        }

        IList<SlabShapeVertex> GetVertexes(SlabShapeEditor slabShapeEditor) => slabShapeEditor.SlabShapeVertices
            .Cast<SlabShapeVertex>().ToList();


        void Enable(SlabShapeEditor slabShapeEditor)
        {
            // Enables and regenerates only when needed. Every caller runs inside an open
            // transaction.
            if (slabShapeEditor.IsEnabled)
                return;
            slabShapeEditor.Enable();
            // Regenerates so the vertices and creases read next reflect the enabled editor.
            _doc.Regenerate();
        }

        SlabShapeEditor GetSlabeShapeEditor(ElementId id)
        {
            // Tries the GetSlabShapeEditor method first, then the SlabShapeEditor property; the
            // result is null when the element has neither or returns another type.
            var method = GetByMethod(id);
            method ??= GetByProperty(id);
            return method;
        }


        SlabShapeEditor GetByProperty(ElementId id)
        {
            var element = _doc.GetElement(id);
            var getSlabShapeEditorProperty = element.GetType().GetProperty("SlabShapeEditor", BindingFlags.Instance | BindingFlags.Public);
            var getSlabShapeEditor = getSlabShapeEditorProperty?.GetMethod;
            var value = getSlabShapeEditor?.Invoke(element, new object[] { });
            return value as SlabShapeEditor;
        }


        SlabShapeEditor GetByMethod(ElementId id)
        {
            var element = _doc.GetElement(id);
            var getSlabShapeEditorMethod =
                element.GetType().GetMethod("GetSlabShapeEditor", BindingFlags.Instance | BindingFlags.Public);
            var value = getSlabShapeEditorMethod?.Invoke(element, new object[] { });
            return value as SlabShapeEditor;
        }


        void Init(UIApplication uiApp)
        {
            _doc = uiApp.ActiveUIDocument.Document;
            // SetVersion is static, so the value applies to every AlignmentData.
            AlignmentData.SetVersion(uiApp);
            _uiApp = uiApp;
        }


        bool IsDataValid(UIApplication uiApp, IList<ElementId> ids, IList<Mesh> meshes, AlignSettings alignSettings)
        {
            // Returning false here makes Align do nothing, before any state is initialised.
            if (uiApp is null)
                return false;
            if (!ids.Any())
                return false;
            if (!meshes.Any())
                return false;
            if (alignSettings is null)
                return false;
            return true;
        }
    }
}
