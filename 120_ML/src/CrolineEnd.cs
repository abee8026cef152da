namespace ML;

/// <summary>
/// Какую границу поперечника следует вернуть 
/// </summary>
internal enum CrolineEnd
{
    FirstEnd,
    SecondEnd,
    /// <summary>
    /// BothEnds asks for the first and second end together.
    /// </summary>
    BothEnds
}
