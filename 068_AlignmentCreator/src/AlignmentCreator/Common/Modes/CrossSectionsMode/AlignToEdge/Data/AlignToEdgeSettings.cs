/*
 * Mutable holder for align-to-edge settings: a vertical offset from the alignment elevation, which
 * starts at 0, and two curve loops, one of cutter edges and one reference edge loop, both null
 * until assigned. The properties only read and write their fields, with no checks and no copying.
 */
using AlignmentCreator.Common.Modes.CrossSectionsMode.Common;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Line = Autodesk.Revit.DB.Line;
using ObservableCollection = System.Collections.ObjectModel;
namespace AlignmentCreator.Common.Modes.CrossSectionsMode.AlignToEdge.Data
{
    public class AlignToEdgeSettings
    {
        private CurveLoop cutterEdges;
        private CurveLoop referenceEdgeLoop;

        private double offsetFromAlignmentElevation = 0;

        public AlignToEdgeSettings()
        {
        }

        public double OffsetFromAlignmentElevation
        {
            get { return offsetFromAlignmentElevation; }
            set { offsetFromAlignmentElevation = value; }
        }

        public CurveLoop CutterEdges
        {
            get { return cutterEdges; }
            set { cutterEdges = value; }
        }

        public CurveLoop ReferenceEdgeLoop
        {
            get { return referenceEdgeLoop; }
            set { referenceEdgeLoop = value; }
        }
    }
}
