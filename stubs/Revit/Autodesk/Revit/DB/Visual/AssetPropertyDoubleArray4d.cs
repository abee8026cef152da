// Stand-in for the host (Revit API): a colour property of a rendering asset (red, green, blue, alpha from 0 to 1).
namespace Autodesk.Revit.DB.Visual
{
    public class AssetPropertyDoubleArray4d : AssetProperty
    {
        public AssetPropertyDoubleArray4d(string name) : base(name) { }

        internal override AssetProperty CopyProperty() => new AssetPropertyDoubleArray4d(Name) { Value = Value };

        public Color GetValueAsColor() => new Color((byte)(Value[0] * 255), (byte)(Value[1] * 255), (byte)(Value[2] * 255));

        public void SetValueAsColor(Color color) => Value = new[] { color.Red / 255.0, color.Green / 255.0, color.Blue / 255.0, 1.0 };

        internal double[] Value { get; private set; } = { 0, 0, 0, 1 };
    }
}
