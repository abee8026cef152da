using Autodesk.Revit.DB;
using Environment;
using Application = Autodesk.Revit.ApplicationServices.Application;

/// <summary>
/// Holds the document and its application between SetContext and RunModelLine.
/// </summary>
internal sealed class ModelLineContext
{
    public Application application;
    public Document document;

    public ModelLineContext()
    {
    }

    public void SetContext(Document document)
    {
        this.application = document.Application;
        this.document = document;
    }

    /// <summary>
    /// SetContext must run first; otherwise both fields are still null when passed on.
    /// </summary>
    public void RunModelLine()
    {
        ComModelLine1 modelLine = new ComModelLine1();
        modelLine.ShowModelLineSettings(application, document);
    }
}
