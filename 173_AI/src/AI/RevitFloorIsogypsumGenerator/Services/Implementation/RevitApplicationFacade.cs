using AI.RevitFloorIsogypsumGenerator.Entities;
using Autodesk.Revit.UI;

namespace AI.RevitFloorIsogypsumGenerator.Services.Implementation
{
    /// <inheritdoc />
    public class RevitApplicationFacade : IApplicationFacade
    {
        private readonly IFloorIsogypsumsGenerator _floorIsogypsumsGenerator;
        private readonly IUpdatersFactory _updatersFactory;
        private readonly IUpdaterRegistrator _updaterRegistrator;

        public RevitApplicationFacade(IFloorIsogypsumsGenerator floorIsogypsumsGenerator,
            IUpdatersFactory updatersFactory,
            IUpdaterRegistrator updaterRegistrator)
        {
            _floorIsogypsumsGenerator = floorIsogypsumsGenerator;
            _updatersFactory = updatersFactory;
            _updaterRegistrator = updaterRegistrator;
        }

        /// <summary>
        /// The generator's failure definition is made while the host starts (the only time it takes
        /// one), then the floors updater that keeps the contours in step with their floors is registered.
        /// </summary>
        public void Start(UIControlledApplication application)
        {
            _floorIsogypsumsGenerator.Initialize();
            _updaterRegistrator.RegisterUpdater(_updatersFactory.CreateFloorsUpdater(application));
        }
    }
}
