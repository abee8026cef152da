/*
 * Modify runner holding curve settings and a curve provider from its constructor; the document and
 * UI application stay null until assigned.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed partial class RevitCommandContext : IModifyRunner
{
    private readonly ICurveSettings m_curveSettings;
    private readonly CurveProvider2 m_curveProvider;
    private Document m_document;
    private UIApplication m_uiApplication;

    public RevitCommandContext(ICurveSettings curveSettings, CurveProvider2 curveProvider)
    {
        m_curveSettings = curveSettings;
        m_curveProvider = curveProvider;
    }
}
