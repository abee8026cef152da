/*
 * Contract that converts one CivilCurve into a JSONCurve for the JSON alignment classes.
 */
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.Entities.MultiCurveNS;

namespace InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONCurveFactoryNS
{
    internal interface IJSONCurveFactory
    {
        JSONCurve Create(CivilCurve civilCurve);
    }
}
