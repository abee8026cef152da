// Stand-in for the host (Revit API): an element that holds an appearance asset.
using Autodesk.Revit.DB.Visual;

namespace Autodesk.Revit.DB
{
    public class AppearanceAssetElement : Element
    {
        public static AppearanceAssetElement Create(Document document, string name, Asset asset) =>
            document.AddElement(new AppearanceAssetElement { Name = name, RenderingAsset = asset.Copy() });

        public Asset GetRenderingAsset() => RenderingAsset;

        internal Asset RenderingAsset { get; set; }
    }
}
