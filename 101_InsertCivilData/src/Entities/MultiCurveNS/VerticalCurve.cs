/*
 * Profile segment that keeps its start and end points plus a PVI point given by the caller.
 * Transforming maps both the curve and PVI, and adjusting the end refreshes End from the new
 * curve.
 */
using System.Xml;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using Unity;
using Line = Autodesk.Revit.DB.Line;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.MultiCurveNS
{
    internal class VerticalCurve : CivilCurve
    {
        private IXmlNodeValuesExtractor _xmlNodeValuesExtractor;
        private IXmlCoordinateTransformer _xmlCoordinateTransformer;
        /// <summary>
        /// Resolves its own extractor and transformer in addition to the ones the base constructor
        /// resolves.
        /// </summary>
        public VerticalCurve(Curve curve, XYZ pvi) : base(curve)
        {
            Init();
            Start = curve.GetEndPoint(0); 
            End = curve.GetEndPoint(1);
            PVI = pvi;
        }

        public XYZ Start { get; private set; }

        public XYZ End { get; private set; }

        public XYZ PVI { get; private set; }

        private XYZ GetValue(XmlNode xmlNode)
        {
            return _xmlCoordinateTransformer.GetElevationCoord(xmlNode);
        }

        private void Init()
        {
            _xmlNodeValuesExtractor = IoCContainer.ResolveMain<IXmlNodeValuesExtractor>();
            _xmlCoordinateTransformer = IoCContainer.ResolveMain<IXmlCoordinateTransformer>();
        }

        public override CivilCurve CreateTransformed(Transform transform)
        {
            Curve curveTransformed = Curve?.CreateTransformed(transform);
            XYZ pviNew = transform.OfPoint(PVI);
            return new VerticalCurve(curveTransformed, pviNew);
        }

        /// <summary>
        /// The base call replaces Curve while keeping its start, so only End has to be read again;
        /// PVI is left as it was.
        /// </summary>
        public override void AdjustEndPoint(XYZ newEndPoint)
        {
            base.AdjustEndPoint(newEndPoint);
            End = Curve.GetEndPoint(1);
        }
    }
}
