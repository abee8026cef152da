/*
 * Runs the point pipeline for one wall. The points are cut and made distinct, then turned into
 * segments, offset to both sides, and trimmed at arc joins. The result is converted, and its
 * heights are set from top or bottom extremum points as re selects.
 */
using System.Collections.Generic;
using System.Linq;
using WalEditorAdvanced.Enums;
using WalEditorAdvanced.PointsWork.MaxMinPoints;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.PointsWork
{
    internal static class WallGeometryDataCreator
    {
        public static void Run(WallData dt, TopBottom re, double d=double.PositiveInfinity)
        {
            // The default offset is half the wall width plus 0.1 in the document's internal length
            // units.
            if (d == double.PositiveInfinity)
            {
                d = dt.wall.Width / 2 + 0.1;
            }

            IExtremumPointReciever finder;
            if (re == TopBottom.Bottom)
                finder = new BottomPointReciever();
            else
                finder = new TopPointReciever();



            var doc = Transmitter.uiapp.ActiveUIDocument.Document;
            var dtA = new List<WallData>() { dt };
            // The order is required: Segmentator reads the points left by the earlier steps, Shift
            // reads pntsSegment, and Trimm reads the LeftSegm and RightSegm that Shift fills.
            PointsCutter.Cut(doc, ref dtA, 0.5);  
            Distincter.Distinct(doc, ref dtA);
            Segmentator.Cast(ref dtA);
            SegmentShifter.Shift(doc, d, dtA[0]);
            SegmentTrimmer.Trimm(dtA[0]);
            dtA[0].VGD = Convertator.ToVGDWithoutHeight(dtA[0]);
            Convertator.SetVGDHeight(dtA[0], finder);
        }


    }
}
