namespace EnvironmentTextBox
{
    /// <summary>
    /// The signs an EnvTextBox accepts: any value, only values of zero or more, or only values of zero or less.
    /// </summary>
    public enum NumberType
    {
        All,
        OnlyPositive,
        OnlyNegative
    }
}
