using Autodesk.Revit.DB;

internal interface IFinisher
{
    /// <summary>
    /// Takes no arguments.
    /// </summary>
    void Finish();
}
