/*
 * Flattens align-to-edge settings into plain values: the offset as a number and each curve loop as
 * a list of strings produced by the ToStringList extension. A null source leaves the offset at 0
 * and both lists empty. Every value has a public getter and setter.
 */
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.CrossSectionsMode.AlignToEdge;
using AlignmentCreator.Common.Modes.CrossSectionsMode.AlignToEdge.Data;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace AlignmentCreator.Common.Modes.CrossSectionsMode.Data.Serizlization
{
    public class SerializationAlignToEdgeSettings
    {
        private double offsetFromAlignmentElevation = 0;
        private List<string> cutterEdges = new List<string>();
        private List<string> referenceEdgeLoop = new List<string>();

        public SerializationAlignToEdgeSettings(AlignToEdgeSettings alignToEdgeSettings)
        {
            // Returning here keeps the field defaults, so the lists are empty rather than null.
            if (alignToEdgeSettings == null)
                return;

            OffsetFromAlignmentElevation = alignToEdgeSettings.OffsetFromAlignmentElevation;
            CutterEdges = alignToEdgeSettings.CutterEdges.ToStringList();
            ReferenceEdgeLoop = alignToEdgeSettings.ReferenceEdgeLoop.ToStringList();
        }

        public double OffsetFromAlignmentElevation
        {
            get { return offsetFromAlignmentElevation; }
            set { offsetFromAlignmentElevation = value; }
        }

        public List<string> CutterEdges
        {
            get { return cutterEdges; }
            set { cutterEdges = value; }
        }

        public List<string> ReferenceEdgeLoop
        {
            get { return referenceEdgeLoop; }
            set { referenceEdgeLoop = value; }
        }
    }
}
