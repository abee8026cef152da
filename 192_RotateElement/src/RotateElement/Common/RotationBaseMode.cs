namespace RotateElement.Common
{
    /// <summary>
    /// The point the elements turn about, as RotateElementViewModel.RotationBaseMode holds it: 0 the insertion point,
    /// 1 the centre of the bounding box.
    /// </summary>
    public enum RotationBaseMode
    {
        InsertionPoint = 0,
        GeometryCenter = 1
    }
}
