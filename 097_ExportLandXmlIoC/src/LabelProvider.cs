internal sealed class LabelProvider : ILabelProvider
{
}
