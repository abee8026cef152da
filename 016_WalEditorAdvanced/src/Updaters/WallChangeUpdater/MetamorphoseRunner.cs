/*
 * Classifies a change to the walls of a CuttingManager and dispatches it. MetamorphosisGetter
 * tries the checkers in a fixed order: one wall shape changed, then chain break, then position and
 * rotation. It returns the first match with the manager that checker produced, or Unknown with the
 * input manager. MetamorphoseRunner runs ChainBreakRunner or PositionAndRotationRunner for those
 * two kinds and does nothing for OneWallShapeChanged or Unknown.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;



using WalEditorAdvanced.Common;
using WalEditorAdvanced.Enums;
using WalEditorAdvanced.FamilyWork;
using WalEditorAdvanced.StorageWork;
using WalEditorAdvanced.Updaters.WallChangeUpdater.RunMetamorphose;
using WalEditorAdvanced.Updaters.WallChangeUpdater.VariantsChecking;

using WallCastCreator.Common;

using WalEditorAdvanced.Updaters.WallChangeUpdater.ExternalEventsAndOther;

using WalEditorAdvancedData;
using WalEditorAdvanced.Updaters.WallChangeUpdater.VariantsCheckers;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater
{
    internal static class MetamorphoseRunner
    {
        public static void Run(UIApplication app, Document doc, CuttingManager cManager)
        {
            var result = MetamorphosisGetter.Run(cManager, out var cuttingManagerToOneShape);

            if(result == Metamorphosis.OneWallShapeChanged)
            {
                return;
            }
            if(result == Metamorphosis.ChainBreak)
            {
                ChainBreakRunner.Run(doc, cuttingManagerToOneShape);
                return;
            }

            if (result == Metamorphosis.PositionAndRotation)
            {
                PositionAndRotationRunner.Run(app, doc, cuttingManagerToOneShape);
                return;
            }

            return;
        }

    }

    internal static class MetamorphosisGetter
    {
        public static Metamorphosis Run(CuttingManager cManager, out CuttingManager cuttingManagerToOneShape)
        {
            // Order matters: a change that several checkers accept is handled as the earliest one.
            if(OneWallShapeChangedChecker.Run(cManager, out cuttingManagerToOneShape))
                return Metamorphosis.OneWallShapeChanged;

            if(ChainBreakChecker.Run(cManager, out cuttingManagerToOneShape))
                return Metamorphosis.ChainBreak;


            if(PositionAndRotationChecker.Run(cManager, out cuttingManagerToOneShape))
                return Metamorphosis.PositionAndRotation;

            // Each failed checker still assigns the out value, so it is reset to the untouched
            // input for Unknown.
            cuttingManagerToOneShape = cManager;

            return Metamorphosis.Unknown;
        }
    }
}
