internal sealed class CurveConverter : ICurveConverter
{
}
