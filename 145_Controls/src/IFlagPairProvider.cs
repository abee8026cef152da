using Autodesk.Revit.UI;

/// <summary>
/// Returns two named flags together.
/// </summary>
internal interface IFlagPairProvider
{
    (bool need_display, bool need_close_doc_action) GetFlags(UIApplication p0);
}
