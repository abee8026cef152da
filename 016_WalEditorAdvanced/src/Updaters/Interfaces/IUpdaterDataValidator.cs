/*
 * Decides whether updater data is valid, for walls or for other elements.
 */
using Autodesk.Revit.DB;



namespace WalEditorAdvanced.Updaters.Interfaces

{

    interface IUpdaterDataValidator

    {

        bool isValidData(UpdaterData data, bool areWeWorkingWithWall);



    }

}
