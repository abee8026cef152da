internal sealed partial class ViewModelBaseHelper : IStringTransformer
{
    /// <summary>
    /// Takes no arguments and sets no state.
    /// </summary>
    public ViewModelBaseHelper()
    {
    }
}
