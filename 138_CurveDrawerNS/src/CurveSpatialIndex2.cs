/*
 * A CurveIndexBase subclass that takes read-only settings in its constructor. Its document field
 * is writable and stays null until something assigns it.
 */
using Autodesk.Revit.DB;

internal sealed class CurveSpatialIndex2 : CurveIndexBase
    {
        private readonly CurveIndexSettings _settings;
        private Document _doc;

        public CurveSpatialIndex2(CurveIndexSettings settings)
        {
            _settings = settings;
        }
    }
