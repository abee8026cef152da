using Autodesk.Revit.DB;

/// <summary>
/// Gives the conversion settings the dialog starts from, and keeps those of the last run.
/// </summary>
internal interface CommandBuilder
{
    ConversionContext Build(Document document);

    void SetView(ConversionContext context);
}
