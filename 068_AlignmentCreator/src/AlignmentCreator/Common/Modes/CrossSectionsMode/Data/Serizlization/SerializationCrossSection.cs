/*
 * Converts saved cross-section data back into live CrossSection objects. A
 * SerializationCrossSection keeps a normalized parameter and a SerializationCrossProfile.
 * SerializationCrossSections holds a list of them, and GetCrossSections rebuilds each one into a
 * CrossProfile. Point strings are turned back into curve loops by joining consecutive parsed
 * points with bound lines.
 */
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace AlignmentCreator.Common.Modes.CrossSectionsMode.Data.Serizlization
{
    public class SerializationCrossSection
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private SerializationCrossProfile profile;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private double normalizedParameter = 0;
        /// <summary>
        /// A null input leaves NormalizedParameter at 0 and Profile null.
        /// </summary>
        public SerializationCrossSection(CrossSection crossSection)
        {
            if (crossSection == null) return;
            NormalizedParameter = crossSection.NormalizedParameter;
            Profile = new SerializationCrossProfile(crossSection.Profile);
        }
        public double NormalizedParameter
        {
            set => normalizedParameter = value;
            get => normalizedParameter;
        }
        public SerializationCrossProfile Profile
        {
            set => profile = value;
            get => profile;
        }
    }

    public class SerializationCrossSections
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private List<SerializationCrossSection> sections = new List<SerializationCrossSection>();
        public SerializationCrossSections(IEnumerable<SerializationCrossSection> sections)
        {
            Sections = sections.ToList();
        }
        
        public List<SerializationCrossSection> Sections
        {
            set => sections = value;
            get => sections;
        }

        /// <summary>
        /// Sections are processed in list order, so the output keeps the same order and count as
        /// Sections.
        /// </summary>
        public List<CrossSection> GetCrossSections()
        {
            List<CrossSection> crossSections = new List<CrossSection>();
            foreach (SerializationCrossSection section in Sections)
            {
                CrossProfile profile = new CrossProfile();

                // A stored SymbolId of -1 becomes a null ElementId rather than an ElementId built
                // from -1.
                profile.SymbolId = section.Profile.SymbolId.Equals(-1) ?
                    null :
                    new ElementId(section.Profile.SymbolId);

                profile.IsDefaultProfile = section.Profile.IsDefaultProfile;
                profile.Slope = section.Profile.Slope;
                profile.Width = section.Profile.Width;
                profile.ProfileType = section.Profile.ProfileType;
                profile.MaintainTransitionShape = section.Profile.MaintainTransitionShape;


                profile.ProfileLoop = GetClosedCurveLoopFromStrings(section.Profile.ProfilePoints);

                // When the profile has no align-to-edge settings, default AlignToEdgeSettings are
                // passed through the serialization wrapper, so the fields read below still have
                // values.
                var atoSettings = section?.Profile?.AlignToEdgeSettings ?? new SerializationAlignToEdgeSettings(new CrossSectionsMode.AlignToEdge.Data.AlignToEdgeSettings());

                profile.AlignToEdgeSettings = new CrossSectionsMode.AlignToEdge.Data.AlignToEdgeSettings()
                {
                    OffsetFromAlignmentElevation = atoSettings.OffsetFromAlignmentElevation,
                    ReferenceEdgeLoop = GetClosedCurveLoopFromStrings(atoSettings.ReferenceEdgeLoop),
                    CutterEdges = GetClosedCurveLoopFromStrings(atoSettings.CutterEdges)
                };

                crossSections.Add(new CrossSection(
                    section.NormalizedParameter, profile));
            }

            return crossSections;
        }

        /// <summary>
        /// Returns null when fewer than two usable points remain, or when anything in parsing or
        /// curve building throws, including a null points list.
        /// </summary>
        private CurveLoop GetClosedCurveLoopFromStrings(List<string> points)
        {
            try
            {
                // Strings that ToXYZ cannot parse are dropped. Points are then thinned with
                // DistinctByDistance at GeometrySettings.ShortCurveTolerance before any lines are
                // built.
                List<XYZ> pts = points.Select(x => x.ToXYZ()).Where(x => x != null).DistinctByDistance(GeometrySettings.ShortCurveTolerance);

                if (pts.Count >= 2)
                {
                    // Each pair of consecutive points becomes one bound line, so n points give n-1
                    // lines. For example, three points give two lines. No segment is added from
                    // the last point back to the first.
                    List<Curve> curves = Enumerable.Range(0, pts.Count - 1).Select(x =>
                        Line.CreateBound(pts[x], pts[x + 1]) as Curve)
                        .ToList();

                    var curveLoop = CurveLoop.Create(curves);

                    return curveLoop;
                }
            }
            catch (Exception)
            {
                return null;
            }

            return null;
        }
    }
}
