// Stand-in for the host (Revit API): a text property of a rendering asset.
namespace Autodesk.Revit.DB.Visual
{
    public class AssetPropertyString : AssetProperty
    {
        public AssetPropertyString(string name, string value) : base(name)
        {
            Value = value;
        }

        internal override AssetProperty CopyProperty() => new AssetPropertyString(Name, Value);

        public string Value { get; set; }
    }
}
