/*
 * Declares a factory that takes a Revit Selection and returns an IDisposable, so callers can scope
 * it with using.
 */
using System;
using Autodesk.Revit.UI.Selection;

namespace AI.RevitFloorIsogypsumGenerator.Services
{
    public interface ISaveSelectionFactory
    {
        IDisposable SaveSelection(Selection selection);
    }
}
