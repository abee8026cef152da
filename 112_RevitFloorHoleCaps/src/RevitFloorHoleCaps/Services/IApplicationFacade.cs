namespace RevitFloorHoleCaps.Services
{
    /// <summary>
    /// The floor hole caps' entry points that the application reaches through the container.
    /// </summary>
    internal interface IApplicationFacade
    {
        /// <summary>
        /// Runs what must happen while the host starts (the tool's failure definition).
        /// </summary>
        void OnStartUp();
    }
}
