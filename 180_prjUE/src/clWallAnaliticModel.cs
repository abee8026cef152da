/*
 * Holds a wall's geometry for later processing: its curve, a copy made by mFunction.CurveUp with a
 * zero argument, the curve's end points, and optionally the wall id and a face reference, along
 * with flags and stack bookkeeping that start cleared. The four constructors fill different
 * subsets of these fields, and Reverse and SetClockWise update the stored geometry in place.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace prjUE
{
    public class clWallAnaliticModel
    {
        private Document doc;
        /// <summary>
        /// Taken from curve end points 0 and 1, except in the point-only constructor, which
        /// receives them directly and leaves Crv null.
        /// </summary>
        public XYZ StartPoint;
        public XYZ EndPoint;
        public Curve Crv;
        public Curve CrvZ0;
        public bool IsClockWiseCurve;
        public bool isDone;
        /// <summary>
        /// Only the four-argument constructor sets CurrentReference; the others leave it null.
        /// </summary>
        public Reference CurrentReference;
        /// <summary>
        /// Not set by the curve-only and point-only constructors, so GetWallWidth cannot be used on
        /// those instances.
        /// </summary>
        public ElementId WallId;
        public bool isStackedProcessing;

        public List<ElementId> StackIds;
        public int OldIdx;

        
        /// <summary>
        /// clWallAnalyticModel - new
        /// </summary>
        /// <param name="doc1">ProjectDocument</param>
        /// <param name="CrWall">Wall center line</param>
        /// <param name="wll">Wall</param>
        /// <param name="Ref">reference at exterior facade</param>        
        public clWallAnaliticModel(Document doc1, Curve CrWall, Autodesk.Revit.DB.Wall wll, Reference Ref)
        {
            isDone = false;
            isStackedProcessing = false;
            StackIds = new List<ElementId>();
            doc = doc1;
            CurrentReference = Ref;
            Crv = CrWall;
            EndPoint = CrWall.GetEndPoint(1);
            StartPoint = CrWall.GetEndPoint(0);
            CrvZ0 = mFunction.CurveUp(Crv, 0d, "clWallAnatiticModel.New");
            WallId = wll.Id;
        }

        /// <summary>
        /// clWallAnalyticModel - 
        /// </summary>
        /// <param name="doc1">ProjectDocument</param>
        /// <param name="CrWall">Wall center line</param>
        /// <param name="wll">Wall</param>
        public clWallAnaliticModel(Document doc1, Curve CrWall, Autodesk.Revit.DB.Wall wll)
        {
            isDone = false;
            isStackedProcessing = false;
            StackIds = new List<ElementId>();
            doc = doc1;
            Crv = CrWall;
            EndPoint = CrWall.GetEndPoint(1);
            StartPoint = CrWall.GetEndPoint(0);
            CrvZ0 = mFunction.CurveUp(Crv, 0d, "clWallAnatiticModel.New");
            WallId = wll.Id;
        }

        /// <summary>
        /// clWallAnalyticModel - 
        /// </summary>
        /// <param name="doc1">ProjectDocument</param>
        /// <param name="CrWall">Wall center line</param>
        public clWallAnaliticModel(Document doc1, Curve CrWall)
        {
            isDone = false;
            isStackedProcessing = false;
            StackIds = new List<ElementId>();
            doc = doc1;
            Crv = CrWall;
            EndPoint = CrWall.GetEndPoint(1);
            StartPoint = CrWall.GetEndPoint(0);
            CrvZ0 = mFunction.CurveUp(Crv, 0d, "clWallAnatiticModel.New");
        }
 

        /// <summary>
        /// clWallAnalyticModel
        /// </summary>
        /// <param name="sp">start point</param>
        /// <param name="ep">end point</param>
        public clWallAnaliticModel(XYZ sp, XYZ ep)
        {
            // Leaves doc, Crv and CrvZ0 null, so Reverse, SetClockWise and GetWallWidth fail on
            // instances built this way.
            isDone = false;
            isStackedProcessing = false;
            StackIds = new List<ElementId>();
            StartPoint = sp;
            EndPoint = ep;
        }
  
        /// <summary>
        ///  Setting new clockwise parameter of current curve 
        /// </summary>
        public void SetClockWise()
        {
            // Only cyclic curves are handled, and they are cast to Arc; for any other curve
            // IsClockWiseCurve keeps its previous value, false by default.
            if (CrvZ0.IsCyclic)
                IsClockWiseCurve = mFunction.IsClockWise((Autodesk.Revit.DB.Arc)CrvZ0);
        }

        /// <summary>
        /// Get width of the wall
        /// </summary>
        /// <returns></returns>
        public double GetWallWidth()
        {
            Autodesk.Revit.DB.Wall wll = (Autodesk.Revit.DB.Wall)doc.GetElement(WallId);
            return wll.Width;
        }
 

        /// <summary>
        /// Reverse curve - reverse of current model
        /// </summary>
        public void Reverse()
        {
            // Swapping the stored points keeps them in step with the reversed curves below.
            XYZ Pnt = StartPoint;
            StartPoint = EndPoint;
            EndPoint = Pnt;
            if (Crv.IsCyclic)
            {
                Crv = Crv.CreateReversed();
                CrvZ0 = CrvZ0.CreateReversed();
            }
            else
            {
                // Non-cyclic curves are rebuilt as bound lines between the swapped end points, so
                // any open curve comes back as a straight line.
                Crv = Autodesk.Revit.DB.Line.CreateBound(Crv.GetEndPoint(1), Crv.GetEndPoint(0));
                CrvZ0 = Autodesk.Revit.DB.Line.CreateBound(CrvZ0.GetEndPoint(1), CrvZ0.GetEndPoint(0));
            }
        }
    }
}
