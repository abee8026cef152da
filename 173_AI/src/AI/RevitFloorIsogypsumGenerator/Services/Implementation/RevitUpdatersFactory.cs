using AI.RevitFloorIsogypsumGenerator.Entities;
using AI.RevitFloorIsogypsumGenerator.Entities.Updaters;
using Autodesk.Revit.UI;

namespace AI.RevitFloorIsogypsumGenerator.Services.Implementation
{
    public class RevitUpdatersFactory : IUpdatersFactory
    {
        private readonly IModelQueryFactory _modelQueryFactory;
        private readonly IIsogypsumsCollector _isogypsumsCollector;
        private readonly IFloorIsogypsumsGenerator _isogypsumsGenerator;
        private readonly IFloorIsogypsumsAutomaticalUpdateDialog _automaticalUpdateDialog;
        private readonly IFloorOrphanedIsogypsumsAutomaticalDeleteDialog _orphanedIsogypsumsAutomaticalDeleteDialog;

        public RevitUpdatersFactory(IModelQueryFactory modelQueryFactory,
            IIsogypsumsCollector isogypsumsCollector,
            IFloorIsogypsumsGenerator isogypsumsGenerator,
            IFloorIsogypsumsAutomaticalUpdateDialog automaticalUpdateDialog,
            IFloorOrphanedIsogypsumsAutomaticalDeleteDialog orphanedIsogypsumsAutomaticalDeleteDialog)
        {
            _modelQueryFactory = modelQueryFactory;
            _isogypsumsCollector = isogypsumsCollector;
            _isogypsumsGenerator = isogypsumsGenerator;
            _automaticalUpdateDialog = automaticalUpdateDialog;
            _orphanedIsogypsumsAutomaticalDeleteDialog = orphanedIsogypsumsAutomaticalDeleteDialog;
        }

        public IElementUpdater CreateFloorsUpdater(UIControlledApplication application)
        {
            return new FloorsUpdater(application, _modelQueryFactory, _isogypsumsCollector, _isogypsumsGenerator,
                _automaticalUpdateDialog, _orphanedIsogypsumsAutomaticalDeleteDialog);
        }
    }
}
