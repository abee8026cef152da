using Autodesk.Revit.DB;

/// <summary>
/// Tells whether two references point at the same element.
/// </summary>
internal delegate bool ReferenceComparer(Reference first, Reference second);
