// Stand-in for the host (Revit API): an element that holds an appearance asset.
using Autodesk.Revit.DB.Visual;

namespace Autodesk.Revit.DB
{
    public class AppearanceAssetElement : Element
    {
        public static AppearanceAssetElement Create(Document document, string name, Asset asset) =>
            document.AddElement(new AppearanceAssetElement { Name = name, RenderingAsset = asset.Copy() });

        /// <summary>A copy of the element, with its asset, under a new name.</summary>
        public AppearanceAssetElement Duplicate(string name) => Create(Document, name, RenderingAsset);

        public Asset GetRenderingAsset() => RenderingAsset;

        public void SetRenderingAsset(Asset asset) => RenderingAsset = asset.Copy();

        internal Asset RenderingAsset { get; set; }
    }
}
