// Stand-in for the host (Revit API): a number property of a rendering asset.
namespace Autodesk.Revit.DB.Visual
{
    public class AssetPropertyDouble : AssetProperty
    {
        public AssetPropertyDouble(string name, double value) : base(name)
        {
            Value = value;
        }

        internal override AssetProperty CopyProperty() => new AssetPropertyDouble(Name, Value);

        public double Value { get; set; }
    }
}
