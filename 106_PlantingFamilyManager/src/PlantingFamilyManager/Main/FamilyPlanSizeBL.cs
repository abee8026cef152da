/*
 * Makes a plant plan symbol's planting graphics scale with a size parameter, and checks a symbol's
 * footprint against a limit. SetPlanSymbolSizes opens the symbol's family for editing and makes
 * sure it has the size parameters MainRegionSizeTxt and ElementSizeParameter. It then picks the
 * type that matches the selected symbol, writes the requested size, and gives ElementSizeParameter
 * a formula built from a nested family's measured footprint. That parameter is linked to the
 * nested families' WINDOW_HEIGHT, and the edited family is loaded back into the project. The
 * SetHeightInside helpers push height values into nested families in the same edit-then-reload
 * way. ExceedsSizeThreshold places a temporary instance inside a rolled-back transaction group to
 * measure every type.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using PlantingFamilyManager.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView;

namespace PlantingFamilyManager.Main
{
    public static partial class FamilyPlanSizeBL
    {
        /// <summary>
        /// Returns an empty string unless a formula could not be assigned, in which case it returns
        /// the localized "NotSetElementSize" text. It does nothing to the family unless at least
        /// one of three region graphics (figure, border main region, or canopy main region) is
        /// among addedGraphicsFamilies. Only one branch runs, in this order of priority: figure
        /// region, then border main region, then canopy main region. Each transaction is committed
        /// before the next starts, because FamilyManager changes need an open transaction and the
        /// types helper opens its own.
        /// </summary>
        public static string SetPlanSymbolSizes(Autodesk.Revit.DB.Document doc, ElementId symbolId, EnvPlantingFamilySymbol
            selectedFamilySymbol, ModifyGraphRepresentationViewModel modifyGraphRepresentationViewModel, List<EnvAddedGraphics> 
            addedGraphicsFamilies, EnvPlantingParameter symbolSizeParameter)
        {
            string message = string.Empty;
            // The view model size is only a fallback; a supplied symbolSizeParameter overrides it.
            // For example, a view model value of 2.0 and a parameter DoubleValue of 1.5 give a
            // mainRegionSize of 1.5.
            double mainRegionSize = modifyGraphRepresentationViewModel.PlanSymbolSize;
            if (symbolSizeParameter != null)
            {
                mainRegionSize = symbolSizeParameter.DoubleValue;
            }
            // Computed once because the border-region test decides both whether the method works
            // at all and which branch runs further down.
            bool hasRegionSize = addedGraphicsFamilies.Any(ag => ag.Name == modifyGraphRepresentationViewModel.BorderMainRegionForPlantingItemsText);
            if (hasRegionSize || addedGraphicsFamilies.Any(ag => ag.Name == modifyGraphRepresentationViewModel.FigureRegionText) ||
                                addedGraphicsFamilies.Any(ag => ag.Name == modifyGraphRepresentationViewModel.CanopyMainRegionText) || hasRegionSize)
            {
                var planSymbol = doc.GetElement(symbolId) as FamilySymbol;
                if (planSymbol != null)
                {
                    // EditFamily returns a separate family document, and every change below is
                    // made there; nothing reaches the project until LoadFamily near the end.
                    var familyDocument = doc.EditFamily(planSymbol.Family);
                    using (var transaction = new Transaction(familyDocument))
                    {
                        transaction.Start("Добавление параметров размера");
                        // Records whether the size parameter was created just now, so that only a
                        // new parameter gets its per-type values initialised after commit.
                        bool sizeParamAdded = false;
                        var sizeParameter = familyDocument.FamilyManager.get_Parameter(MainRegionSizeTxt);
                        if (sizeParameter == null)
                        {
                            sizeParamAdded = true;
                            sizeParameter = familyDocument.FamilyManager.AddParameter(MainRegionSizeTxt, GroupTypeId.Geometry, SpecTypeId.Length, false);
                        }
                        else
                        {
                            // An existing parameter is kept but moved into the Geometry group when
                            // it sits elsewhere, so both new and existing parameters end up in the
                            // same group.
                            if (!string.Equals(sizeParameter.Definition.GetGroupTypeId().TypeId, GroupTypeId.Geometry.TypeId))
                            {
                                // Изменяем группу существующего параметра
                                if (sizeParameter.Definition is InternalDefinition internalDef)
                                {
                                    internalDef.SetGroupTypeId(GroupTypeId.Geometry);
                                }
                            }
                        }
                        var elementSizeParameter = familyDocument.FamilyManager.get_Parameter(ElementSizeParameter);
                        if (elementSizeParameter == null)
                        {
                            elementSizeParameter = familyDocument.FamilyManager.AddParameter(ElementSizeParameter, new ForgeTypeId(string.Empty), SpecTypeId.Length, false);
                        }
                        // Must be committed before SetHeightInsideFamily runs, since that helper
                        // starts its own transactions and Revit allows only one open transaction
                        // per document.
                        transaction.Commit();
                        // With a single type there is nothing to initialise per type; with
                        // several, each type receives the fixed starting value 3.28 for the new
                        // parameter.
                        if (sizeParamAdded && familyDocument.FamilyManager.Types.Size > 1)
                        {
                            SetHeightInsideFamily(familyDocument, sizeParameter);
                        }
                    }
                    using (var tT = new Transaction(familyDocument))
                    {
                        tT.Start("Устанавливаем тип размера");
                        // FamilyManager.Set writes to the current type, so the type named like the
                        // selected symbol is made current first. Later Set calls then change that
                        // type only. Single-type families skip this.
                        if (familyDocument.FamilyManager.Types.Size > 1)
                        {
                            familyDocument.FamilyManager.CurrentType = familyDocument.FamilyManager.Types.Cast<FamilyType>().Where(t => t.Name == selectedFamilySymbol.Name).FirstOrDefault();
                        }
                        tT.Commit();
                    }


                    // Figure-region branch: measures each nested family with the figure region's
                    // name and scales its height from the element size formula.
                    if (addedGraphicsFamilies.Any(ag => ag.Name == modifyGraphRepresentationViewModel.FigureRegionText))
                    {
                        // Union3d families
                        IEnumerable<Element> union3dFamilies = new FilteredElementCollector(familyDocument).OfClass(typeof(Family))
                            .Where(e => e.Name == modifyGraphRepresentationViewModel.FigureRegionText);
                        foreach (var family in union3dFamilies)
                        {
                            if (family is Family union3dFamily)
                            {
                                clOldConnector connector = new clOldConnector(familyDocument);
                                // The footprint comes from EnvBoundingBox in 2D mode and is passed
                                // through the connector's ConvertFromInternalUnits with the
                                // LENGTH_FEET unit type before it goes into the formula text.
                                double size = new EnvBoundingBox(union3dFamily, BBMode.Mode2D).DifferXY;
                                size = connector.ConvertFromInternalUnits(familyDocument, size, InternalUnitType.LENGTH_FEET);

                                var mainRegionSizeParameter = familyDocument.FamilyManager.get_Parameter(MainRegionSizeTxt);
                                if (mainRegionSizeParameter != null)
                                {
                                    // A zero size means "leave as is": the parameter keeps its
                                    // current or initialised value instead of being set to zero.
                                    if (mainRegionSize != 0)
                                    {
                                        using (var tScale = new Transaction(familyDocument))
                                        {
                                            // Установка размера
                                            tScale.Start("Добавить параметр к семейству");
                                            familyDocument.FamilyManager.Set(mainRegionSizeParameter, mainRegionSize);
                                            tScale.Commit();
                                        }
                                    }
                                }

                                var elementSizeParameter1 = familyDocument.FamilyManager.get_Parameter(ElementSizeParameter);
                                // The name of the family's own WINDOW_HEIGHT parameter goes into
                                // the formula, so the element size follows whatever height the
                                // current type holds.
                                var mainRegionSizeFamilyParameter = familyDocument.FamilyManager.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
                                var mainRegionSizeFamilyParameterName = mainRegionSizeFamilyParameter.Definition.Name;
                                // Formulas can only be set on parameters that allow them, so the
                                // formula step is skipped rather than attempted when
                                // CanAssignFormula is false.
                                if (elementSizeParameter1 != null && elementSizeParameter1.CanAssignFormula)
                                {
                                    try
                                    {
                                        using (var tF = new Transaction(familyDocument))
                                        {
                                            tF.Start("Добавить формулу");
                                            // double.ToString uses the current culture, which may
                                            // write a decimal comma, while Revit formulas need a
                                            // dot. For example, a size of 2,5 and a height
                                            // parameter named H give "2.5*H/2".
                                            string technicalElementSizeText = $"{size.ToString().Replace(',', '.')}*{mainRegionSizeFamilyParameterName}/2";
                                            familyDocument.FamilyManager.SetFormula(elementSizeParameter1, technicalElementSizeText);
                                            tF.Commit();
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // A failed formula does not stop the method: linking and
                                        // reloading still run, and the caller learns of it only
                                        // through the returned message.
                                        message = LocalizationHelper.Localize("NotSetElementSize");
                                    }
                                }
                                // Only the nested family's first type is linked. Its WINDOW_HEIGHT
                                // is driven by ElementSizeParameter, so the nested graphic resizes
                                // whenever the formula result changes.
                                var elementType = familyDocument.GetElement(union3dFamily.GetFamilySymbolIds().First()) as FamilySymbol;
                                var sizeElement = elementType.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
                                if (sizeElement != null && elementSizeParameter1 != null)
                                {
                                    using (var t = new Transaction(familyDocument))
                                    {
                                        t.Start("Связывание параметром");
                                        familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter(sizeElement, elementSizeParameter1);
                                        t.Commit();
                                    }
                                }
                                // When a canopy region is also present, its first type's
                                // WINDOW_HEIGHT is tied to the same ElementSizeParameter, so the
                                // figure and the canopy share one size.
                                if (addedGraphicsFamilies.Any(ag => ag.Name == modifyGraphRepresentationViewModel.CanopyRegionText))
                                {
                                    Element canopyElement = new FilteredElementCollector(familyDocument).OfClass(typeof(Family))
                                        .Where(e => e.Name == modifyGraphRepresentationViewModel.CanopyRegionText).FirstOrDefault();
                                    if (canopyElement is Family canopyFamily)
                                    {
                                        var canopyType = familyDocument.GetElement(canopyFamily.GetFamilySymbolIds().First()) as FamilySymbol;
                                        var canopySizeElement = canopyType.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
                                        if (canopySizeElement != null && elementSizeParameter1 != null)
                                        {
                                            using (var t = new Transaction(familyDocument))
                                            {
                                                t.Start("Связывание параметром");
                                                familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter(canopySizeElement, elementSizeParameter1);
                                                t.Commit();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (hasRegionSize)
                    {
                        // Collects the nested family names from every border-region entry. The
                        // query is deferred, so it is evaluated again on each Contains call in the
                        // filter below.
                        IEnumerable<string> nestedFamilyNames = addedGraphicsFamilies
                            .Where(ag => ag.Name == modifyGraphRepresentationViewModel.BorderMainRegionForPlantingItemsText)
                            .SelectMany(ag => ag.NestedFamilyNames);
                        if (nestedFamilyNames != null)
                        {
                            List<Family> regionFamilies = new FilteredElementCollector(familyDocument).OfClass(typeof(Family)).Cast<Family>()
                                .Where(f => nestedFamilyNames.Contains(f.Name)).ToList();
                            if (regionFamilies.Any())
                            {
                                // BoundingBox
                                clOldConnector connector = new clOldConnector(familyDocument);
                                // A single bounding box over all matched region families together,
                                // so the formula scales the combined outline rather than each
                                // piece on its own.
                                double formulaSizeValue = new EnvBoundingBox(regionFamilies).DifferXY;
                                formulaSizeValue = connector.ConvertFromInternalUnits(familyDocument, formulaSizeValue, InternalUnitType.LENGTH_FEET);


                                var mainRegionSizeParameter = familyDocument.FamilyManager.get_Parameter(MainRegionSizeTxt);
                                if (mainRegionSizeParameter != null)
                                {
                                    if (mainRegionSize != 0)
                                    {
                                        using (var tScale = new Transaction(familyDocument))
                                        {
                                            // Установка размера
                                            tScale.Start("Добавить параметр к семейству");
                                            familyDocument.FamilyManager.Set(mainRegionSizeParameter, mainRegionSize);
                                            tScale.Commit();
                                        }
                                    }
                                }

                                var elementSizeParameter1 = familyDocument.FamilyManager.get_Parameter(ElementSizeParameter);
                                var mainRegionSizeFamilyParameter = familyDocument.FamilyManager.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
                                var mainRegionSizeFamilyParameterName = mainRegionSizeFamilyParameter.Definition.Name;
                                if (elementSizeParameter1 != null && elementSizeParameter1.CanAssignFormula)
                                {
                                    try
                                    {
                                        using (var tF = new Transaction(familyDocument))
                                        {
                                            tF.Start("Добавить формулу");
                                            string technicalElementSizeText = $"{formulaSizeValue.ToString().Replace(',', '.')}*{mainRegionSizeFamilyParameterName}/2";
                                            familyDocument.FamilyManager.SetFormula(elementSizeParameter1, technicalElementSizeText);
                                            tF.Commit();
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        message = LocalizationHelper.Localize("NotSetElementSize");
                                    }
                                }
                                // Unlike the figure branch, every matched region family is linked,
                                // each through its first type's WINDOW_HEIGHT.
                                foreach (Family subF in regionFamilies)
                                {
                                    var elementType2 = familyDocument.GetElement(subF.GetFamilySymbolIds().First()) as FamilySymbol;
                                    var diameterElement = elementType2.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
                                    if (diameterElement != null && elementSizeParameter1 != null)
                                    {
                                        using (var t = new Transaction(familyDocument))
                                        {
                                            t.Start("Связывание параметром");
                                            familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter(diameterElement, elementSizeParameter1);
                                            t.Commit();
                                        }
                                    }
                                }
                                if (addedGraphicsFamilies.Any(ag => ag.Name == modifyGraphRepresentationViewModel.CanopyRegionText))
                                {
                                    Element canopyElement = new FilteredElementCollector(familyDocument).OfClass(typeof(Family))
                                        .Where(e => e.Name == modifyGraphRepresentationViewModel.CanopyRegionText).FirstOrDefault();
                                    if (canopyElement is Family canopyFamily)
                                    {
                                        var canopyType = familyDocument.GetElement(canopyFamily.GetFamilySymbolIds().First()) as FamilySymbol;
                                        var canopySizeElement = canopyType.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
                                        if (canopySizeElement != null && elementSizeParameter1 != null)
                                        {
                                            using (var t = new Transaction(familyDocument))
                                            {
                                                t.Start("Связывание параметром");
                                                familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter(canopySizeElement, elementSizeParameter1);
                                                t.Commit();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (addedGraphicsFamilies.Any(ag => ag.Name == modifyGraphRepresentationViewModel.CanopyMainRegionText))
                    {
                        // Union3d canopy families
                        Element canopyMainElement = new FilteredElementCollector(familyDocument).OfClass(typeof(Family))
                            .Where(e => e.Name == modifyGraphRepresentationViewModel.CanopyMainRegionText).FirstOrDefault();
                        if (canopyMainElement is Family canopyMainFamily)
                        {
                            // Fallback base size, used when no canopy region was added, when no
                            // family of that name exists, or when its 3D box has zero XY extent.
                            double size = 3.28;
                            if (addedGraphicsFamilies.Any(ag => ag.Name == modifyGraphRepresentationViewModel.CanopyRegionText))
                            {
                                Element canopyElement = new FilteredElementCollector(familyDocument).OfClass(typeof(Family))
                                    .Where(e => e.Name == modifyGraphRepresentationViewModel.CanopyRegionText).FirstOrDefault();
                                if (canopyElement is Family canopyFamily)
                                {
                                    // Measured in 3D mode here, while the figure branch uses 2D
                                    // mode; a zero result keeps the fallback instead of producing
                                    // a zero formula factor.
                                    var boundingBox = new EnvBoundingBox(canopyFamily, BBMode.Mode3D);
                                    if (boundingBox.DifferXY != 0)
                                    {
                                        size = boundingBox.DifferXY;
                                    }
                                }
                            }
                            clOldConnector connector = new clOldConnector(familyDocument);
                            size = connector.ConvertFromInternalUnits(familyDocument, size, InternalUnitType.LENGTH_FEET);

                            var mainRegionSizeParameter = familyDocument.FamilyManager.get_Parameter(MainRegionSizeTxt);
                            if (mainRegionSizeParameter != null)
                            {
                                if (mainRegionSize != 0)
                                {
                                    using (var tScale = new Transaction(familyDocument))
                                    {
                                        // Установка размера
                                        tScale.Start("Добавить параметр к семейству");
                                        familyDocument.FamilyManager.Set(mainRegionSizeParameter, mainRegionSize);
                                        tScale.Commit();
                                    }
                                }
                            }

                            var elementSizeParameter1 = familyDocument.FamilyManager.get_Parameter(ElementSizeParameter);
                            var mainRegionSizeFamilyParameter = familyDocument.FamilyManager.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
                            var mainRegionSizeFamilyParameterName = mainRegionSizeFamilyParameter.Definition.Name;

                            if (elementSizeParameter1 != null && elementSizeParameter1.CanAssignFormula)
                            {
                                try
                                {
                                    using (var tF = new Transaction(familyDocument))
                                    {
                                        tF.Start("Добавить формулу");
                                        string technicalElementSizeText = $"{size.ToString().Replace(',', '.')}*{mainRegionSizeFamilyParameterName}/2";
                                        familyDocument.FamilyManager.SetFormula(elementSizeParameter1, technicalElementSizeText);
                                        tF.Commit();
                                    }
                                }
                                catch (Exception)
                                {
                                    message = LocalizationHelper.Localize("NotSetElementSize");
                                }
                            }
                            // Links the canopy main family's first type to ElementSizeParameter,
                            // the same way the other branches link their nested families.
                            var elementType = familyDocument.GetElement(canopyMainFamily.GetFamilySymbolIds().First()) as FamilySymbol;
                            var sizeElement = elementType.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
                            if (sizeElement != null && elementSizeParameter1 != null)
                            {
                                using (var t = new Transaction(familyDocument))
                                {
                                    t.Start("Связывание параметром");
                                    familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter(sizeElement, elementSizeParameter1);
                                    t.Commit();
                                }
                            }
                        }
                    }
                    // Stays null when loading throws, and that is how the code knows whether to
                    // refresh the view.
                    Family familySymbol = null;
                    try
                    {
                        // Loads the edited family back into the project through FamilyLoadOptions.
                        // Close(false) then closes the family document without saving it. If
                        // LoadFamily throws, the exception is swallowed and Close is never
                        // reached.
                        familySymbol = familyDocument.LoadFamily(doc, new FamilyLoadOptions());
                        familyDocument.Close(false);
                    }
                    catch (Exception)
                    {
                    }
                    if (familySymbol != null)
                    {
                        // Refreshes the project's active view so the reloaded symbol shows its new
                        // size at once.
                        var uidocument = new UIDocument(doc);
                        uidocument.RefreshActiveView();
                    }
                }
                return message;
            }
            return message;
        }

        /// <summary>
        /// Sets parameter e to the fixed value 3.28 in every type of family document a. Each type
        /// is first made current in its own transaction, because Set only affects the current type.
        /// The caller must not have a transaction open on a when calling this.
        /// </summary>
        private static void SetHeightInsideFamily(Document a, FamilyParameter e)
        {
            foreach (FamilyType v in a.FamilyManager.Types)
            {
                using (var t1 = new Transaction(a))
                {
                    t1.Start("Устанавливаем тип размера");
                    a.FamilyManager.CurrentType = v;
                    t1.Commit();
                }
                using (var t2 = new Transaction(a))
                {
                    t2.Start("Устанавливаем тип размера");
                    a.FamilyManager.Set(e, 3.28);
                    t2.Commit();
                }
            }
        }

        /// <summary>
        /// Opens the nested geometryFamily from familyDocument, sets its own WINDOW_HEIGHT family
        /// parameter to mainRegionSize for the current type, then loads it back into familyDocument
        /// and closes the nested document without saving. If the nested family has no WINDOW_HEIGHT
        /// parameter, the transaction commits with no change but the family is still reloaded.
        /// </summary>
        public static void SetHeightInsideFamily(Document familyDocument, Family geometryFamily, double mainRegionSize)
        {
            var planSymbolEdit = familyDocument.EditFamily(geometryFamily);
            using (var t1 = new Transaction(planSymbolEdit))
            {
                t1.Start("Установка параметров в семействе");
                var elementSizeParameterT = planSymbolEdit.FamilyManager.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
                if (elementSizeParameterT != null)
                {
                    planSymbolEdit.FamilyManager.Set(elementSizeParameterT, mainRegionSize);
                }
                t1.Commit();
            }
            // The reload is what carries the new value into familyDocument; without it the change
            // would stay in the closed nested document.
            planSymbolEdit.LoadFamily(familyDocument, new FamilyLoadOptions());
            planSymbolEdit.Close(false);
        }

        /// <summary>
        /// Copies the height of existing2DFamily's first type (its WINDOW_HEIGHT value, read as a
        /// raw double) into the WINDOW_HEIGHT family parameter of filledRegionFamily. It then
        /// reloads filledRegionFamily into familyDocument, so both nested graphics end up the same
        /// height. It does nothing if the 2D family has no types, if its first type is not a
        /// FamilySymbol, or if that type lacks WINDOW_HEIGHT.
        /// </summary>
        public static void SetHeightInsideFilledRegion(Document familyDocument, Family filledRegionFamily, Family existing2DFamily)
        {
            var elementSiteId = existing2DFamily.GetFamilySymbolIds().FirstOrDefault();
            if (elementSiteId != default(ElementId))
            {
                var element = familyDocument.GetElement(elementSiteId);
                if (element != null)
                {
                    var elementPlanSymbol = element as FamilySymbol;
                    if (elementPlanSymbol != null)
                    {
                        double mainRegionSizeValue = 0;
                        var mainRegionSizeParameter = elementPlanSymbol.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
                        if (mainRegionSizeParameter != null)
                        {
                            mainRegionSizeValue = mainRegionSizeParameter.AsDouble();
                            var filledRegFamilyEdit = familyDocument.EditFamily(filledRegionFamily);
                            using (var t1 = new Transaction(filledRegFamilyEdit))
                            {
                                t1.Start("Установка параметров в семействе");
                                var filledRegSizeParameter = filledRegFamilyEdit.FamilyManager
                                    .get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
                                if (filledRegSizeParameter != null)
                                {
                                    filledRegFamilyEdit.FamilyManager.Set(filledRegSizeParameter, mainRegionSizeValue);
                                }
                                t1.Commit();
                            }
                            // Loading back and closing happen only inside the branch where a value
                            // was read, so a family without a source height is never opened or
                            // reloaded.
                            filledRegFamilyEdit.LoadFamily(familyDocument, new FamilyLoadOptions());
                            filledRegFamilyEdit.Close(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether any type of the symbol's family has a plan footprint larger than size by
        /// more than the fixed margin 0.016404. For example, size 3.0 and boxes of 2.9 and 3.02
        /// give maxSize 3.02, a difference of 0.02, and true. If no instance can be placed, maxSize
        /// stays equal to size and the result is false.
        /// </summary>
        internal static bool ExceedsSizeThreshold(Document doc, ElementId symbolId, double size)
        {
            double maxSize = size;
            var symbol = doc.GetElement(symbolId) as FamilySymbol;
            // The group wraps the temporary placement and every type change so that RollBack at
            // the end undoes all of them, leaving the project as it was.
            using (var group = new TransactionGroup(doc))
            {
                group.Start("Проверка размеров символа");
                FamilyInstance instance = null;
                try
                {
                    using (var tCreate = new Transaction(doc))
                    {
                        tCreate.Start("Размещение экземпляра");
                        // The instance is placed at the origin only to be measured. Placement
                        // errors are swallowed, which leaves instance null and skips the measuring
                        // loop.
                        instance = doc.Create.NewFamilyInstance(XYZ.Zero, symbol, StructuralType.NonStructural);
                        tCreate.Commit();
                    }
                }
                catch (Exception)
                {
                }
                if (instance != null)
                {
                    // Measures every type of the family, not only the given symbol, so the largest
                    // type decides the result.
                    IEnumerable<ElementId> typeIds = instance.Symbol.Family.GetFamilySymbolIds();
                    foreach (ElementId typeId in typeIds)
                    {
                        using (var tType = new Transaction(doc))
                        {
                            tType.Start("Смена типа");
                            instance.ChangeTypeId(typeId);
                            tType.Commit();
                        }
                        // Read after the commit so the box reflects the type just applied. A type
                        // with no bounding box simply adds nothing to the maximum.
                        var boundingBox = instance.get_BoundingBox(null);
                        if (boundingBox != null)
                        {
                            double width = boundingBox.Max.X - boundingBox.Min.X;
                            double depth = boundingBox.Max.Y - boundingBox.Min.Y;
                            // Width and depth are compared separately, and the larger of the two
                            // counts, so a narrow but long footprint still exceeds the limit.
                            maxSize = Math.Max(maxSize, Math.Max(width, depth));
                        }
                    }
                }
                group.RollBack();
            }
            // Strictly greater than the margin: a footprint exactly 0.016404 over size does not
            // count as exceeding.
            return maxSize - size > 0.016404;
        }
    }
}
