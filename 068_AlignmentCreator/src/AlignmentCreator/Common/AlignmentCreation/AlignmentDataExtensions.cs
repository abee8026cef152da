/*
 * Builds deep copies of an alignment's editing data so a copy can be changed without touching the
 * source, and computes a bounding box from an alignment structure's vertex points. The Clone
 * extension methods chain downward: EnvAlignment.Clone copies its curve lists, reference geometry,
 * cross sections and structure, and each of those calls the Clone of its own parts. Guids are
 * carried over unchanged, and AlignmentStructure.Clone relies on them to rewire links between
 * objects: each vertex point is cloned once, then the other lists look their clones up by Guid.
 * Revit elements and JSON data are assigned directly, while Revit geometry is copied through
 * Clone, CurveLoop.CreateViaCopy or SolidUtils.Clone.
 */
using System.Collections.Generic;
using System.Linq;
using AlignmentCreator.Common.Data.Entities;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.Modes.CrossSectionsMode.AlignToEdge.Data;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;
using AlignmentCreator.Common.Modes.DrawingMode.Data.InternalAlignmentDrawer;
using InternalAlignmentDrawer = AlignmentCreator.Common.Modes.DrawingMode.Data.InternalAlignmentDrawer;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Extensions;
using Autodesk.Revit.DB;
using InsertCivilData.TransitionCreationFactoryNS;

namespace AlignmentCreator.Common.AlignmentCreation
{
    using CrossSection = AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection; // the tool's cross section, not the global CrossSection namespace of another part
    /// <summary>
    /// Each Clone keeps the source Guid, so a clone can be matched back to its source or to other
    /// clones that refer to the same Guid.
    /// </summary>
    public static class AlignmentDataExtensions
    {
        public static InternalAlignmentDrawer.DrawingPoint Clone(this InternalAlignmentDrawer.DrawingPoint sourceDrawingPoint)
        {
            InternalAlignmentDrawer.DrawingPoint clonedDrawingPoint = new InternalAlignmentDrawer.DrawingPoint
            {
                Guid = sourceDrawingPoint.Guid,
                Position = sourceDrawingPoint.Position
            };

            return clonedDrawingPoint;
        }

        public static AlignmentSegment Clone(this AlignmentSegment sourceAlignmentSegment)
        {
            // Select(g => g) passes the segment a new sequence holding the same Guid values. The
            // curves are cloned one by one.
            AlignmentSegment clonedAlignmentSegment = new AlignmentSegment(sourceAlignmentSegment.BaseGuids.Select(g => g),
                sourceAlignmentSegment.Curves.Select(x => x.Clone()))
            {
                Guid = sourceAlignmentSegment.Guid,
                TrajectoryCurveGuid = sourceAlignmentSegment.TrajectoryCurveGuid,
                Element = sourceAlignmentSegment.Element,
                Slope = sourceAlignmentSegment.Slope,
                Index = sourceAlignmentSegment.Index,
                IsHighlighted = sourceAlignmentSegment.IsHighlighted,
                DefaultColor = sourceAlignmentSegment.DefaultColor,
            };

            return clonedAlignmentSegment;
        }

        public static InternalAlignmentDrawer.ControlledCurve Clone(this InternalAlignmentDrawer.ControlledCurve sourceControlledCurve)
        {
            InternalAlignmentDrawer.ControlledCurve clonedControlledCurve = new InternalAlignmentDrawer.ControlledCurve()
            {
                Guid = sourceControlledCurve.Guid,
                CurveType = sourceControlledCurve.CurveType,
                Curve = sourceControlledCurve.Curve?.Clone(),
                ControlPoints = sourceControlledCurve.ControlPoints.Select(cp => cp.Clone()).ToList(),
                FullGuideLines = sourceControlledCurve.FullGuideLines.Select(gl => gl.Clone() as Line).ToList(),
                GuideLinesAsPreview = sourceControlledCurve.GuideLinesAsPreview.Select(gl => gl.Clone() as Line).ToList(),
                PointsGuideLinesAsPartOfPath = sourceControlledCurve.PointsGuideLinesAsPartOfPath.Select(p => p.Clone()).ToList()
            };

            return clonedControlledCurve;
        }

        public static EnvAlignment Clone(this EnvAlignment sourceEnvAlignment)
        {
            EnvAlignment clonedEnvAlignment = new EnvAlignment
            {
                ControlledCurves = sourceEnvAlignment.ControlledCurves.Where(cc => cc != null).Select(cc => cc.Clone()).ToList(),
                DrawingControlPoints = sourceEnvAlignment.DrawingControlPoints.Where(cp => cp != null).Select(cp => cp.Clone()).ToList(),
                HorizontalCurves = sourceEnvAlignment.HorizontalCurves.Where(hc => hc != null).Select(hc => hc.Clone()).ToList(),
                IsReversed = sourceEnvAlignment.IsReversed,
                IsNewInstance = sourceEnvAlignment.IsNewInstance,
                RootJson = sourceEnvAlignment.RootJson,
                Instance = sourceEnvAlignment.Instance,
            };

            // The clone's ReferenceSurfaceGeometry and SideEdges are filled here, after the object
            // initializer has run, because the helper writes into an existing target.
            sourceEnvAlignment.CloneGeometryDataToEnvAlignment(clonedEnvAlignment);

            clonedEnvAlignment.CrossSections = sourceEnvAlignment.CrossSections.Where(cs => cs != null)
                .Select(cs => cs.Clone()).ToList();

            // A null Structure stays null. Otherwise AlignmentStructure.Clone rebuilds its whole
            // graph of points and curves.
            clonedEnvAlignment.Structure = sourceEnvAlignment.Structure?.Clone();

            return clonedEnvAlignment;
        }

        /// <summary>
        /// Appends copies of the source's solids and meshes to the target's
        /// ReferenceSurfaceGeometry, so calling it twice on one target adds the geometry twice.
        /// SideEdges, by contrast, is replaced with a new list.
        /// </summary>
        public static void CloneGeometryDataToEnvAlignment(this EnvAlignment sourceEnvAlignment, EnvAlignment targetEnvAlignment)
        {
            foreach (var geo in sourceEnvAlignment.ReferenceSurfaceGeometry.Where(geo => geo != null))
            {
                // Any exception while copying a single geometry item is caught, that item is left
                // out of the target, and the loop goes on with the next one.
                try
                {
                    if (geo is Solid solid)
                    {
                        targetEnvAlignment.ReferenceSurfaceGeometry.Add(SolidUtils.Clone(solid));
                    }
                    else if (geo is Mesh mesh)
                    {
                        // Transforming by the identity returns a new Mesh with the same vertices,
                        // which serves as the mesh copy.
                        targetEnvAlignment.ReferenceSurfaceGeometry.Add(mesh.get_Transformed(Transform.Identity));
                    }
                }
                catch{}
            }

            targetEnvAlignment.SideEdges = sourceEnvAlignment.SideEdges.Where(se => se != null).Select(se => se.Clone()).ToList();
        }

        /// <summary>
        /// Profile is cloned without a null check, so a cross section passed here must have a
        /// Profile. NormalizedParameter and Element carry over as they are.
        /// </summary>
        public static CrossSection Clone(this CrossSection sourceCrossSection)
        {
            CrossSection clonedCrossSection = new
                CrossSection(sourceCrossSection.NormalizedParameter, sourceCrossSection.Profile.Clone())
            {
                Element = sourceCrossSection.Element
            };

            return clonedCrossSection;
        }

        public static CrossProfile Clone(this CrossProfile sourceCrossProfile)
        {
            CrossProfile clonedCrossProfile = new CrossProfile
            {
                ProfileLoop = sourceCrossProfile.ProfileLoop?.Any() == true
                    ? CurveLoop.CreateViaCopy(sourceCrossProfile.ProfileLoop)
                    : null,
                Width = sourceCrossProfile.Width,
                Slope = sourceCrossProfile.Slope,
                IsDefaultProfile = sourceCrossProfile.IsDefaultProfile,
                SymbolId = sourceCrossProfile.SymbolId,
                ProfileType = sourceCrossProfile.ProfileType,
                MaintainTransitionShape = sourceCrossProfile.MaintainTransitionShape,
                AlignToEdgeSettings = sourceCrossProfile.AlignToEdgeSettings.Clone(),
            };

            return clonedCrossProfile;
        }

        public static AlignToEdgeSettings Clone(this AlignToEdgeSettings sourceAlignToEdgeSettings)
        {
            AlignToEdgeSettings clonedAlignToEdgeSettings = new AlignToEdgeSettings
            {
                OffsetFromAlignmentElevation = sourceAlignToEdgeSettings.OffsetFromAlignmentElevation,
                ReferenceEdgeLoop = sourceAlignToEdgeSettings.ReferenceEdgeLoop?.Any() == true
                    ? CurveLoop.CreateViaCopy(sourceAlignToEdgeSettings.ReferenceEdgeLoop)
                    : null,
                CutterEdges = sourceAlignToEdgeSettings.CutterEdges?.Any() == true
                    ? CurveLoop.CreateViaCopy(sourceAlignToEdgeSettings.CutterEdges)
                    : null,
            };

            return clonedAlignToEdgeSettings;
        }

        public static CurveSettings Clone(this CurveSettings sourceCurveSettings)
        {
            CurveSettings clonedCurveSettings = new CurveSettings
            {
                CurveType = sourceCurveSettings.CurveType,
                IsSpiralIn = sourceCurveSettings.IsSpiralIn,
                IsCurveRadius = sourceCurveSettings.IsCurveRadius,
                IsSpiralOut = sourceCurveSettings.IsSpiralOut,
                SpiralInLength = sourceCurveSettings.SpiralInLength,
                CurveRadius = sourceCurveSettings.CurveRadius,
                SpiralOutLength = sourceCurveSettings.SpiralOutLength,
                SpiralInValue = sourceCurveSettings.SpiralInValue,
                SpiralOutValue = sourceCurveSettings.SpiralOutValue
            };

            return clonedCurveSettings;
        }

        /// <summary>
        /// The copy is built only from the four constructor arguments, SpiralType, Radius,
        /// SpiralLengthIn and SpiralLengthOut.
        /// </summary>
        public static TransitionCreationOptions Clone(this TransitionCreationOptions sourceOptions)
        {
            return new TransitionCreationOptions(sourceOptions.SpiralType, sourceOptions.Radius, sourceOptions.SpiralLengthIn,
                sourceOptions.SpiralLengthOut);
        }

        public static CurveParameters Clone(this CurveParameters sourceCurveParameters)
        {
            CurveParameters clonedCurveParameters = new CurveParameters
            {
                CurveType = sourceCurveParameters.CurveType,
                TransitionCreationOptions = sourceCurveParameters.TransitionCreationOptions?.Clone()
            };

            return clonedCurveParameters;
        }

        public static VertexPoint Clone(this VertexPoint sourceVertexPoint)
        {
            // The constructor receives the source Position and MultiJSONCurve, then the
            // initializer replaces Position with a clone of it. BaseVertexPoints is not set here;
            // CloneVertexPoints fills it afterwards.
            VertexPoint clonedVertexPoint = new VertexPoint(sourceVertexPoint.Position, sourceVertexPoint.MultiJSONCurve)
            {
                Guid = sourceVertexPoint.Guid,
                CurveParameters = sourceVertexPoint.CurveParameters?.Clone(),
                Element = sourceVertexPoint.Element,
                MultiJSONCurve = sourceVertexPoint.MultiJSONCurve,
                AssociatedCurve = sourceVertexPoint.AssociatedCurve?.Clone(),
                Position = sourceVertexPoint.Position?.Clone(),
                Station = sourceVertexPoint.Station,
                NormalizedParameter = sourceVertexPoint.NormalizedParameter,
                IsBaseVertex = sourceVertexPoint.IsBaseVertex,
                IsHighlighted = sourceVertexPoint.IsHighlighted,
                DefaultColor = sourceVertexPoint.DefaultColor,
            };

            return clonedVertexPoint;
        }

        /// <summary>
        /// The Clone order matters. All vertex points are cloned first, so that base, user,
        /// control-point and trajectory lists share the same cloned instances. Control points are
        /// added before control lines, because each line finds its endpoints among the cloned
        /// control points by Guid.
        /// </summary>
        public static AlignmentStructure Clone(this AlignmentStructure sourceAlignmentStructure)
        {
            AlignmentStructure clonedAlignmentStructure = new AlignmentStructure();

            clonedAlignmentStructure.TrajectoryLength = sourceAlignmentStructure.TrajectoryLength;

            // If two lists in the source hold the same vertex point, it is cloned only once here.
            // The lists below then map onto that one clone through cloneSourceVertexPoint.
            var allVertexPoints = CloneVertexPoints(sourceAlignmentStructure.GetAllVertexPoints());

            clonedAlignmentStructure.BaseVertexPoints = sourceAlignmentStructure.BaseVertexPoints
                .Select(cloneSourceVertexPoint).ToList();

            clonedAlignmentStructure.UserVertexPoints = sourceAlignmentStructure.UserVertexPoints
                .Select(cloneSourceVertexPoint).ToList();

            // Each control point is rebuilt inline rather than through a Clone extension.
            // BaseVertexPointsInSamePlace is assigned directly, while BaseVertexPoints is mapped
            // to the shared clones.
            foreach (var controlPoint in sourceAlignmentStructure.ControlPoints.Select(controlPoint => new ControlPoint
                     (controlPoint.Position, controlPoint.MultiJSONCurve, controlPoint.AssociatedCurve)
                     {
                         Index = controlPoint.Index,
                         Guid = controlPoint.Guid,
                         MultiJSONCurve = controlPoint.MultiJSONCurve,
                         Element = controlPoint.Element,
                         BaseVertexPointsInSamePlace = controlPoint.BaseVertexPointsInSamePlace,
                         Position = controlPoint.Position?.Clone(),
                         IsBoundary = controlPoint.IsBoundary,
                         CurveParameters = controlPoint.CurveParameters?.Clone(),
                         AssociatedCurve = controlPoint.AssociatedCurve?.Clone(),
                         BaseVertexPoints = controlPoint.BaseVertexPoints.Select(cloneSourceVertexPoint).ToList(),
                         Guides = controlPoint.Guides.Select(g => g.Clone()).ToList(),
                         IsHighlighted = controlPoint.IsHighlighted,
                         DefaultColor = controlPoint.DefaultColor,
                     }))
            {
                clonedAlignmentStructure.ControlPoints.Add(controlPoint);
            }

            foreach (var controlLine in sourceAlignmentStructure.ControlLines)
            {
                ControlLine clonedControlLine = new ControlLine
                {
                    Guid = controlLine.Guid,
                    AlignmentStructure = clonedAlignmentStructure,
                    FlatLine = controlLine.FlatLine?.Clone() as Line,
                    Lines3d = controlLine.Lines3d.Select(l => l.Clone() as Line).ToList(),
                    Point0 = clonedAlignmentStructure.ControlPoints.FirstOrDefault(cp => cp.Guid == controlLine.Point0.Guid),
                    Point1 = clonedAlignmentStructure.ControlPoints.FirstOrDefault(cp => cp.Guid == controlLine.Point1.Guid),
                };

                clonedAlignmentStructure.ControlLines.Add(clonedControlLine);
            }

            foreach (var sourceTrajectoryCurve in sourceAlignmentStructure.TrajectoryCurves)
            {
                TrajectoryCurve clonedTrajectoryCurve = new TrajectoryCurve
                {
                    Index = sourceTrajectoryCurve.Index,
                    Guid = sourceTrajectoryCurve.Guid,
                    MultiJSONCurve = sourceTrajectoryCurve.MultiJSONCurve,
                    Curve = sourceTrajectoryCurve.Curve?.Clone(),
                    PresentationCurves = sourceTrajectoryCurve.PresentationCurves.Select(pc => pc.Clone()).ToList(),
                    BoundVertexPoints = sourceTrajectoryCurve.BoundVertexPoints.Select(cloneSourceVertexPoint).ToList(),
                    StartStation = sourceTrajectoryCurve.StartStation,
                    EndStation = sourceTrajectoryCurve.EndStation
                };

                clonedAlignmentStructure.TrajectoryCurves.Add(clonedTrajectoryCurve);
            }

            foreach (var sourceVerticalCurve in sourceAlignmentStructure.VerticalCurves)
            {
                VerticalCurve clonedVerticalCurve = new VerticalCurve()
                {
                    Guid = sourceVerticalCurve.Guid,
                    Curve = sourceVerticalCurve.Curve?.Clone(),
                    MultiJSONCurve = sourceVerticalCurve.MultiJSONCurve
                };

                clonedAlignmentStructure.VerticalCurves.Add(clonedVerticalCurve);
            }


            clonedAlignmentStructure.ScanLine = sourceAlignmentStructure.ScanLine?.Clone() as Line;

            // Segments are cloned independently, and a segment keeps Guid references such as
            // TrajectoryCurveGuid rather than object links.
            clonedAlignmentStructure.Segments = sourceAlignmentStructure.Segments.Select(se => se.Clone()).ToList();

            return clonedAlignmentStructure;

            // Maps a source vertex point to its clone by Guid. It returns null when the Guid is
            // missing, and the first match when Guids repeat.
            VertexPoint cloneSourceVertexPoint(VertexPoint sourceVertexPoint)
                =>
                    allVertexPoints.FirstOrDefault(vp =>
                        vp.Guid == sourceVertexPoint.Guid);
        }

        /// <summary>
        /// Clones each vertex point, then rebuilds the BaseVertexPoints links between the clones.
        /// For example, if A lists B as a base vertex, A's clone gets B's clone added, not B
        /// itself. The result keeps the input order.
        /// </summary>
        public static List<VertexPoint> CloneVertexPoints(List<VertexPoint> vertexPoints)
        {
            var verticalCurves = vertexPoints.Select(cloneVertexPoint).ToList();

            var resultList = new List<VertexPoint>();

            foreach (var oldVertexPoint in vertexPoints)
            {
                // The clone is found by Guid. With duplicate Guids in the input, every duplicate
                // resolves to the first clone.
                var verticalCurve = verticalCurves.FirstOrDefault(v => v.Guid == oldVertexPoint.Guid);
                bool areThereAnyBVPs = oldVertexPoint.BaseVertexPoints.Any();
                if (areThereAnyBVPs)
                {
                    foreach (var oldBaseVertexPoint in oldVertexPoint.BaseVertexPoints)
                    {
                        // A base vertex point whose Guid is not in the input list adds null to the
                        // clone's list.
                        verticalCurve.BaseVertexPoints.Add(verticalCurves
                            .FirstOrDefault(v => v.Guid == oldBaseVertexPoint.Guid));
                    }
                }
                resultList.Add(verticalCurve);
            }

            return resultList;

            VertexPoint cloneVertexPoint(VertexPoint vertexPoint) => vertexPoint.Clone();
        }

        /// <summary>
        /// Reads all vertex points through GetAllVertexPoints and builds the box from Min and Max
        /// aggregates of their positions. Min and Max throw InvalidOperationException on an empty
        /// sequence, so the structure needs at least one vertex point, and every position must be
        /// non-null.
        /// </summary>
        public static BoundingBoxXYZ GetBoundingBox(this AlignmentStructure structure)
        {
            var allVertexPoints = structure.GetAllVertexPoints();

            var xMin = allVertexPoints.Min(vp => vp.Position.X);
            var xMax = allVertexPoints.Min(vp => vp.Position.Y);
            var yMin = allVertexPoints.Min(vp => vp.Position.Z);
            var yMax = allVertexPoints.Max(vp => vp.Position.X);
            var zMin = allVertexPoints.Max(vp => vp.Position.Y);
            var zMax = allVertexPoints.Max(vp => vp.Position.Z);

            BoundingBoxXYZ result = new BoundingBoxXYZ()
            {
                Min = new XYZ(xMin, xMax, yMin),
                Max = new XYZ(yMax, zMin, zMax)
            };

            return result;
        }
    }
}
