/*
 * Stores dispersal settings in Revit extensible storage, either on the document or on a single
 * element, and rebuilds a DisperseSettings object from that data. Each save opens its own
 * transaction only when the document is not already modifiable, writes several storage groups plus
 * keyed strings, and commits only the transaction it started. Each load starts from
 * StorageGuids.CreateSettings, fills each group from storage with fallback defaults, and, when no
 * usable placement method was stored, derives one from the align-to-grid and keep-inside-boundary
 * flags. The element loader guards each read and returns null on any other failure, while the
 * document loader lets several reads throw to its caller.
 */
using Autodesk.Revit.DB;
using DisperseElementsNew.Common;
using DisperseElementsNew.Common.Entities.Data.MultipleFamilies;
using DisperseElementsNew.ExtensibleStorages;
using System;
using System.Collections.Generic;
using System.Linq;

internal static class PlacementSettingsStore
{
    /// <summary>
    /// Storage keys for the string entries, resolved once when the type is first used; the same key
    /// is used to write a value and later to read it back, so a changed value here makes previously
    /// stored data unreadable.
    /// </summary>
    public static string OffsetKey = ConstantPool.GetString(469152763);
    public static string PlacementMethodKey = ConstantPool.GetString(469152745);
    public static string NoOverlapKey = ConstantPool.GetString(469152663);
    public static string LegacyFlagKey = ConstantPool.GetString(469152645);
    public static string LegacyStatusKey = ConstantPool.GetString(469152691);
    public static string PlacementFlagKey = ConstantPool.GetString(469152673);

    public static void SaveSettings(Document doc, DisperseSettings settings)
    {
        // The transaction is created in every case but started only when no transaction is already
        // open; otherwise the writes join the caller's transaction and committing is left to the
        // caller.
        Transaction transactionSetDocumentStorage = new Transaction(doc);
        if (!doc.IsModifiable)
        {
            transactionSetDocumentStorage.Start(ConstantPool.GetString(469152687));
        }
        StorageGuids.ChangeFailuresBehavior(doc, settings);
        var multipleFamiliesCollection = new MultipleFamiliesCollection(settings.GetMultipleFamiliesElements(), settings.IsMultipleFamilies, settings.GetPlantingGroupName(), settings.AutomaticallyUpdateByPlantingGroup);
        ExtensibleStorageSchemaHolder.SetToDocument(doc, multipleFamiliesCollection);
        AdditionalInitialViewSettingsStorage.SetToDocument(doc, settings.IsWidthAndLengthSame, settings.CreateAssembly);
        StorageGuids2.SetToDocument(doc, settings.IsFindMyHost);
        ScatterStorage.SetToDocument(doc, settings.GetKeepInsideBoundary());
        // Numbers are written with the current culture's ToString, so a decimal comma can appear;
        // the loaders turn commas into dots before parsing with the invariant culture, e.g. "0,25"
        // becomes 0.25.
        ExtensibleStorageHelper.WriteDocumentString(doc, OffsetKey, settings.OffsetFromBoundary.ToString());
        // The document copy stores the placement method as its integer value, while
        // SaveSettingsToElement stores the enum name; Enum.Parse in the loaders accepts both
        // forms.
        ExtensibleStorageHelper.WriteDocumentString(doc, PlacementMethodKey, ((int)settings.PlacementMethod).ToString());
        ExtensibleStorageHelper.WriteDocumentString(doc, NoOverlapKey, settings.NoOverlap.ToString());
        
        // HasStarted is true only if this method started the transaction, so a caller's open
        // transaction is never committed here.
        if (transactionSetDocumentStorage.HasStarted())
        {
            transactionSetDocumentStorage.Commit();
        }
    }

    /// <summary>
    /// Each storage group is read in its own try block, so one failed read falls back to defaults
    /// without discarding the groups already loaded; any exception outside these blocks makes the
    /// method return null, which callers must handle.
    /// </summary>
    public static DisperseSettings LoadSettingsFromElement(Element doc)
    {
        try
        {
            var result = StorageGuids.CreateSettings(doc);

            try
            {
                var multipleFamiliesCollection = ExtensibleStorageSchemaHolder.GetFromElement(doc);
                // A missing collection yields an empty element list rather than null.
                result.SetMultipleFamiliesElements(multipleFamiliesCollection is not null ? multipleFamiliesCollection.Elements.ToList() : new List<MultipleFamiliesElement>() );
                // When the collection is null, casting the null nullable bool throws, so control
                // passes to the catch below and all four multiple-family values are reset
                // together.
                result.IsMultipleFamilies = (bool)(multipleFamiliesCollection?.IsMultipleFamilies);
                result.SetPlantingGroupName(multipleFamiliesCollection?.PlantingGroupGuid);
                // A null collection or null flag leaves automatic updating off.
                result.AutomaticallyUpdateByPlantingGroup = multipleFamiliesCollection?.AutomaticallyUpdateByPlantingGroup is not null ? (bool)(multipleFamiliesCollection?.AutomaticallyUpdateByPlantingGroup) : false;
            }
            catch
            {
                result.SetMultipleFamiliesElements(new List<MultipleFamiliesElement>());
                result.IsMultipleFamilies = false;
                result.SetPlantingGroupName(string.Empty);
                result.AutomaticallyUpdateByPlantingGroup = false;
            }

            try
            {
                var findMyHost = StorageGuids2.GetFromElement(doc);
                result.IsFindMyHost = findMyHost;
            }
            catch
            {
                result.IsFindMyHost = false;
            }

            try
            {
                var additionalInitialViewSettings = AdditionalInitialViewSettingsStorage.GetData(doc);
                // If this storage read succeeds, CreateAssembly is taken from the stored tuple.
                // On failure it is set to false.
                result.CreateAssembly = additionalInitialViewSettings.Item2;
                result.IsWidthAndLengthSame = additionalInitialViewSettings.Item1;
            }
            catch
            {
                result.CreateAssembly = false;
                result.IsWidthAndLengthSame = false;
            }

            try
            {
                // The value read here can be overridden further down when no placement method was
                // stored.
                var keepInsideBoundary = ScatterStorage.GetFromElement(doc);
                result.SetKeepInsideBoundary(keepInsideBoundary);
            }
            catch
            {
                result.SetKeepInsideBoundary(false);
            }

            try
            {
                // If any read in this block throws, only OffsetFromBoundary is reset by the outer
                // catch; values already assigned earlier in the block keep what was read.
                result.SetAssemblyName(ExtensibleStorageHelper.ReadEntityString(doc, PlacementFlagKey));

                // An empty or whitespace offset, or one that fails to parse, gives an offset of 0.
                var offset = ExtensibleStorageHelper.ReadEntityString(doc, OffsetKey).Replace(',', '.');
                if (string.IsNullOrWhiteSpace(offset))
                {
                    result.OffsetFromBoundary = 0;
                }
                else
                {
                    try
                    {
                        result.OffsetFromBoundary = double.Parse(offset, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        result.OffsetFromBoundary = 0;
                    }
                }

                // An empty value, or text that is neither a member name nor a number, leaves the
                // method Unknown so the fallback after this block chooses one.
                var placementMethod = ExtensibleStorageHelper.ReadEntityString(doc, PlacementMethodKey);
                if (string.IsNullOrWhiteSpace(placementMethod))
                {
                    result.PlacementMethod = PlacementType.Unknown;
                }
                else
                {
                    try
                    {
                        result.PlacementMethod = (PlacementType)Enum.Parse(typeof(PlacementType), placementMethod);
                    }
                    catch
                    {
                        result.PlacementMethod = PlacementType.Unknown;
                    }
                }

                // With no stored value, the gap defaults to UnitConstants.MetersToFeet, unless a
                // single-family setup has a valid FamilySymbol target, in which case the symbol's
                // width is used; a value that fails to parse also falls back to
                // UnitConstants.MetersToFeet.
                var noOverlap = ExtensibleStorageHelper.ReadEntityString(doc, NoOverlapKey).Replace(',', '.');
                if (string.IsNullOrWhiteSpace(noOverlap))
                {
                    result.NoOverlap = UnitConstants.MetersToFeet;
                    if (!result.IsMultipleFamilies && result.GetTargetElement() is FamilySymbol familySymbol && familySymbol.IsValidObject)
                    {
                        result.NoOverlap = RevitExtensions.GetSymbolWidth(familySymbol);
                    }
                }
                else
                {
                    try
                    {
                        result.NoOverlap = double.Parse(noOverlap, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        result.NoOverlap = UnitConstants.MetersToFeet;
                    }
                }
            }
            catch (Exception)
            {
                result.OffsetFromBoundary = 0;
            }

            // Derives a method from the stored flags and clears the flag that conflicts with it:
            // align-to-grid gives Random and turns keep-inside off, keep-inside alone gives
            // Triangular, and neither gives Rectangular with both flags off.
            if (result.PlacementMethod.Equals(PlacementType.Unknown))
            {
                var searchAlignBySurfaceSetting = result.GetAlignToGrid();
                if (searchAlignBySurfaceSetting)
                {
                    result.PlacementMethod = PlacementType.Random;
                    result.SetKeepInsideBoundary(false);
                }
                else if (result.GetKeepInsideBoundary())
                {
                    result.PlacementMethod = PlacementType.Triangular;
                    result.SetAlignToGrid(false);
                }
                else
                {
                    result.PlacementMethod = PlacementType.Rectangular;
                    result.SetAlignToGrid(false);
                    result.SetKeepInsideBoundary(false);
                }
            }

            return result;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static void SaveSettingsToElement(Element element, DisperseSettings settings)
    {
        // A null or deleted element is skipped without opening a transaction or writing anything.
        if (element is null) return;
        if (!element.IsValidObject) return;

        Transaction t = new Transaction(element.Document);
        if (!element.Document.IsModifiable)
        {
            // Started only when no transaction is already open, for the same reason as in
            // SaveSettings.
            t.Start(ConstantPool.GetString(469152578));
        }

        StorageGuids.ChangeFailuresBehavior(element, settings);

        var multipleFamiliesCollection = new MultipleFamiliesCollection(settings.GetMultipleFamiliesElements(), settings.IsMultipleFamilies, settings.GetPlantingGroupName(), settings.AutomaticallyUpdateByPlantingGroup);
        ExtensibleStorageSchemaHolder.SetElementOwnerStorage(element, multipleFamiliesCollection);
        StorageGuids2.SetToElement(element, settings.IsFindMyHost);
        AdditionalInitialViewSettingsStorage.SetData(element, settings.IsWidthAndLengthSame, settings.CreateAssembly);
        ScatterStorage.SetToElement(element, settings.GetKeepInsideBoundary());
        ExtensibleStorageHelper.WriteEntityString(element, OffsetKey, settings.OffsetFromBoundary.ToString());
        ExtensibleStorageHelper.WriteEntityString(element, NoOverlapKey, settings.NoOverlap.ToString());
        // Stores the enum name rather than its integer value, unlike the document save.
        ExtensibleStorageHelper.WriteEntityString(element, PlacementMethodKey, settings.PlacementMethod.ToString());
        // The assembly name is written only by this element save; LoadSettingsFromElement reads it
        // back, and LoadSettingsFromDocument does not read it.
        ExtensibleStorageHelper.WriteEntityString(element, PlacementFlagKey, settings.GetAssemblyName());
        
        if (t.HasStarted())
        {
            t.Commit();
        }
    }

    /// <summary>
    /// Unlike LoadSettingsFromElement, this loader has no outer catch, so it never returns null; an
    /// exception from CreateSettings or from the unguarded reads below reaches the caller.
    /// </summary>
    public static DisperseSettings LoadSettingsFromDocument(Document doc)
    {
        var result = StorageGuids.CreateSettings(doc);
        try
        {
            MultipleFamiliesCollection multipleFamiliesCollection = ExtensibleStorageSchemaHolder.GetFromDocument(doc);
            result.SetMultipleFamiliesElements(multipleFamiliesCollection is not null ? multipleFamiliesCollection.Elements.ToList() : new List<MultipleFamiliesElement>());
            result.IsMultipleFamilies = (bool)(multipleFamiliesCollection?.IsMultipleFamilies);
            result.SetPlantingGroupName(multipleFamiliesCollection?.PlantingGroupGuid);
            // As in the element loader, a null collection makes the cast above throw, and the
            // catch resets all four values.
            result.AutomaticallyUpdateByPlantingGroup = multipleFamiliesCollection?.AutomaticallyUpdateByPlantingGroup is not null ? (bool)(multipleFamiliesCollection?.AutomaticallyUpdateByPlantingGroup) : false;
        }
        catch
        {
            result.SetMultipleFamiliesElements(new List<MultipleFamiliesElement>());
            result.IsMultipleFamilies = false;
            result.SetPlantingGroupName(string.Empty);
            result.AutomaticallyUpdateByPlantingGroup = false;
        }
        // These three reads are not wrapped in try blocks, so a failure in any of them stops the
        // load.
        var additionalInitialViewSettings = AdditionalInitialViewSettingsStorage.GetFromDocument(doc);
        result.CreateAssembly = additionalInitialViewSettings.Item2;
        result.IsWidthAndLengthSame = additionalInitialViewSettings.Item1;
        result.IsFindMyHost = StorageGuids2.GetFromDocument(doc);
        result.SetKeepInsideBoundary(ScatterStorage.GetFromDocument(doc));
        try
        {
            // Same parsing rules as the element loader: commas become dots, and an empty or
            // unparsable value gives 0.
            var offset = ExtensibleStorageHelper.ReadDocumentString(doc, OffsetKey).Replace(',', '.');
            if (string.IsNullOrWhiteSpace(offset))
            {
                result.OffsetFromBoundary = 0;
            }
            else
            {
                try
                {
                    result.OffsetFromBoundary = double.Parse(offset, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    result.OffsetFromBoundary = 0;
                }
            }

            // Integer text written by SaveSettings parses through Enum.Parse; an empty value or a
            // parse failure leaves Unknown for the fallback below.
            var placementMethod = ExtensibleStorageHelper.ReadDocumentString(doc, PlacementMethodKey);
            if (string.IsNullOrWhiteSpace(placementMethod))
            {
                result.PlacementMethod = PlacementType.Unknown;
            }
            else
            {
                try
                {
                    result.PlacementMethod = (PlacementType)Enum.Parse(typeof(PlacementType), placementMethod);
                }
                catch
                {
                    result.PlacementMethod = PlacementType.Unknown;
                }
            }

            var noOverlap = ExtensibleStorageHelper.ReadDocumentString(doc, NoOverlapKey).Replace(',', '.');
            // The default gap is UnitConstants.MetersToFeet, replaced by the symbol width only
            // when a single-family setup has a valid FamilySymbol target.
            if (string.IsNullOrWhiteSpace(noOverlap))
            {
                result.NoOverlap = UnitConstants.MetersToFeet;
                if (!result.IsMultipleFamilies && result.GetTargetElement() is FamilySymbol familySymbol && familySymbol.IsValidObject)
                {
                    result.NoOverlap = RevitExtensions.GetSymbolWidth(familySymbol);
                }
            }
            else
            {
                try
                {
                    result.NoOverlap = double.Parse(noOverlap, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    result.NoOverlap = UnitConstants.MetersToFeet;
                }
            }
        }
        catch (Exception)
        {
            result.OffsetFromBoundary = 0;
        }
        // Same derivation as the element loader, so a given set of stored flags yields the same
        // method from either source.
        if (result.PlacementMethod.Equals(PlacementType.Unknown))
        {
            var searchAlignBySurfaceSetting = result.GetAlignToGrid();
            if (searchAlignBySurfaceSetting)
            {
                result.PlacementMethod = PlacementType.Random;
                result.SetKeepInsideBoundary(false);
            }
            else if (result.GetKeepInsideBoundary())
            {
                result.PlacementMethod = PlacementType.Triangular;
                result.SetAlignToGrid(false);
            }
            else
            {
                result.PlacementMethod = PlacementType.Rectangular;
                result.SetAlignToGrid(false);
                result.SetKeepInsideBoundary(false);
            }
        }
        return result;
    }
}
