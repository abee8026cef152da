namespace AlignToSurface.IoC
{
    using Services;

    /// <summary>
    /// The container's entries that the tool's classes reach it through.
    /// </summary>
    public partial class IoCContainer
    {
        public static IApplicationFacade ApplicationFacade => MainResolve<IApplicationFacade>();

        public static T MainResolve<T>()
        {
            return _ioCContainer.Value.Resolve<T>();
        }
    }
}
