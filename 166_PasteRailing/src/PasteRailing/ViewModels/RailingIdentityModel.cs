using Autodesk.Revit.DB;

namespace PasteRailing.ViewModels
{
    /// <summary>
    /// How a railing is named in the railing journal: by its unique id.
    /// </summary>
    public static class RailingIdentityModel
    {
        public static string TagOfRailing(Element railing) => railing.UniqueId;
    }
}
