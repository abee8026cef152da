/*
 * Declares one dialog step that takes the Revit UI application, creation defaults, an allowEmpty
 * flag and preselected element references, and returns an IsogypsumsCreationOptionsDialogResult.
 */
using System.Collections.Generic;
using AI.RevitFloorIsogypsumGenerator.Entities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace AI.RevitFloorIsogypsumGenerator.Services
{
    public interface IIsogypsumsCreationOptionDialog
    {
        IsogypsumsCreationOptionsDialogResult PromptIsogypsumStep(
            UIApplication uiApplication,
            IsogypsumsCreationDefaults defaults,
            bool allowEmpty,
            IEnumerable<Reference> preselectedElements);
    }
}
