using System;
using System.Collections.Generic;
using System.Linq;
using AI.RevitFloorIsogypsumGenerator.Services;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace AI.RevitFloorIsogypsumGenerator.Entities.ModelSelection
{
    public class RevitSaveSelectionFactory : ISaveSelectionFactory
    {
        /// <summary>
        /// Keeps the selection as it is now; disposing the result selects those elements again.
        /// </summary>
        public IDisposable SaveSelection(Selection selection)
        {
            return new SavedSelection(selection);
        }

        private sealed class SavedSelection : IDisposable
        {
            private readonly Selection _selection;
            private readonly List<ElementId> _elementIds;

            public SavedSelection(Selection selection)
            {
                _selection = selection;
                _elementIds = selection.GetElementIds().ToList();
            }

            public void Dispose()
            {
                _selection.SetElementIds(_elementIds);
            }
        }
    }
}
