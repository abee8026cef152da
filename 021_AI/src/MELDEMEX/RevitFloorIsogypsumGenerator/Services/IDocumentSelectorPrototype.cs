/*
 * Declares a factory that builds an IDocumentSelector for a given Revit UIDocument.
 */
using AI.RevitFloorIsogypsumGenerator.Entities;
using Autodesk.Revit.UI;

namespace AI.RevitFloorIsogypsumGenerator.Services
{
    public interface IDocumentSelectorPrototype
    {
        IDocumentSelector Create(UIDocument uidoc);
    }
}
