/*
 * Contract that reads a CivilCurve from an XmlNode and builds transitions between an incoming and
 * an outgoing JSONLine. It offers a fillet from TransitionCreationOptions, a symmetric parabola
 * from a TransitionCreationFactory.SymmetricParabolaParam plus a value, and an asymmetric parabola
 * from separate in and out lengths. The asymmetric case is also available as a bare Curve with a
 * centre point and an out message instead of a TransitionCreationResult.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.TransitionCreationFactoryNS;
using System.Xml;

namespace InsertCivilData.Entities.SpiralManagerNS
{
    internal interface ISpiralManager
    {
        CivilCurve GetCivilCurve(XmlNode xmlNode);
        TransitionCreationResult GetFillet(JSONLine lineIn, JSONLine lineOut, TransitionCreationOptions options);
        TransitionCreationResult CreateSymmetricParabola(JSONLine lineIn, JSONLine lineOut, TransitionCreationFactory.SymmetricParabolaParam symmetricParabolaParam, double value);
        TransitionCreationResult CreateAsymmetricParabola(JSONLine lineIn, JSONLine lineOut, double inLength, double outLength);
        (Curve curve, XYZ centerPoint) CreateAsymmetricParabolaCurve(JSONLine lineIn, JSONLine lineOut, double inLength, double outLength, out string message);
    }
}
