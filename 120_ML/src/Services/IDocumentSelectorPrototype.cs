/*
 * Contract for building a document selector for a given UI document.
 */
using Autodesk.Revit.UI;
using ML.Entities;
namespace ML.Services;

public interface IDocumentSelectorPrototype
{
    IDocumentSelector Create(UIDocument uidoc);
}
