internal sealed partial class ContainerAwareProvider : IFlagProvider
{
    /// <summary>
    /// Set only by the constructor, as the field is readonly.
    /// </summary>
    private readonly IMultilangTranslator _translator;

    public ContainerAwareProvider(IMultilangTranslator translator)
    {
        _translator = translator;
    }
}
