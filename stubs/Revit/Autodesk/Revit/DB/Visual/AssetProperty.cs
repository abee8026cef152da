// Stand-in for the host (Revit API): a named property of a rendering asset, maybe with a connected asset.
namespace Autodesk.Revit.DB.Visual
{
    public class AssetProperty
    {
        protected AssetProperty(string name)
        {
            Name = name;
        }

        /// <summary>Stand-in only: the asset connected to this property, such as a texture.</summary>
        public Asset ConnectedAsset { get; set; }

        internal AssetProperty Copy()
        {
            var copy = CopyProperty();
            copy.ConnectedAsset = ConnectedAsset?.Copy();
            return copy;
        }

        internal virtual AssetProperty CopyProperty() => new AssetProperty(Name);

        public Asset GetSingleConnectedAsset() => ConnectedAsset;

        public string Name { get; }
    }
}
