/// <summary>
/// Holds one process-wide pick step, which keeps the enum's default value until something sets it.
/// </summary>
static class SelectionResultHolder
{
    private static PickStep _currentResult;

    public static PickStep GetCurrentResult()
    {
        return _currentResult;
    }

    public static void SetCurrentResult(PickStep result)
    {
        _currentResult = result;
    }
}
