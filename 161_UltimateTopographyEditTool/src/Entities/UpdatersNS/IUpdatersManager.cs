/*
 * Registers and unregisters all updaters, enables or disables them one by one through UpdaterType
 * or as a group through UpdaterGroup, and exposes two ElementId results.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.UpdatersNS.UpdatersEntities;
using UltimateTopographyEditTool.Services.UltimateFacadeNS;

namespace UltimateTopographyEditTool.Entities.UpdatersNS
{
    internal interface IUpdatersManager
    {
        /// <summary>
        /// RegisterAll takes the UIControlledApplication that Revit hands an external application
        /// at startup, not a UIApplication.
        /// </summary>
        void RegisterAll(UIControlledApplication uiControlledApplication);
        void UnregisterAll();
        void SetUpdaterEnable(UpdaterType type, Boolean value);
        void SetGroupEnable(UpdaterGroup grop, Boolean value);
        ElementId GetIntermediateSketchCreatedElementId();
        IList<ElementId> GetShaftDeleteModifiedElements();
    }
}
