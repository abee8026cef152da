/*
 * Element checker built on an ExtensibleStorageFilter, which passes elements that hold data of the
 * schema GetSchemaGuid returns.
 */
#region Namespaces

using System;
using Autodesk.Revit.DB.ExtensibleStorage;

#endregion

internal sealed partial class StorageFilterProvider : CurveElementChecker
{
   private readonly ExtensibleStorageFilter _storageFilter;
   /// <summary>
   /// Runs before the constructor body; new Guid throws FormatException if the looked-up string is
   /// not in GUID form.
   /// </summary>
   private readonly Guid _schemaGuid = new(ResourceLookup.GetString(-1351958307));

   public StorageFilterProvider()
   {
      _storageFilter = new ExtensibleStorageFilter(GetSchemaGuid());
   }
}
