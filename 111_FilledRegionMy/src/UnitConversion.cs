/// <summary>
/// Единицы измерения и допуски
/// </summary>
internal static partial class UnitConversion
{
    /// <summary>
    ///     Допуск
    /// </summary>
    public static double Tolerance = 0.0026;

    /// <summary>
    ///     Коэффициент перевода миллиметров в футы
    /// </summary>
    public static double FeetPerMillimeter = 0.0032808398950131233;
}
