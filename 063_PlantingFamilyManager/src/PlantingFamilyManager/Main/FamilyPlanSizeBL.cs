/*
 * Edits loaded planting families through their family documents and loads the edited families back
 * into the project or host family. SetPlanSymbolSizes opens the family of the selected symbol and
 * makes sure two length parameters exist. It writes the plan size into one and gives the other a
 * formula built from a bounding-box extent plus half of a SPLINE_PATTERN_TEXT parameter, links
 * nested types to that formula, then reloads the family. SetHeightInsideFamily and
 * SetHeightInsideFilledRegion each open a nested family, set one family parameter and load it
 * back. ExceedsSize measures every type of a family inside a transaction group that is rolled
 * back, so the model is left unchanged.
 */
using _MultiLan;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CheckMulti;
using PlantingFamilyManager.Entities;
using PlantingFamilyManager.Requests;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManagerCore.Views.GraphicRepresentationView.ViewEntities;
using prjOldConnector;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlantingFamilyManager.Main
{
    /// <summary>
    /// In this class the bussiness logic is implemented.
    /// This class manages the plan representation size for an <see cref="EnvPlantingFamilySymbol"/>.
    /// </summary>
    public static class FamilyPlanSizeBL
    {
        /// <summary>
        /// Sets the plan representation size for the selected <see cref="FamilySymbol"/>.
        /// Also the plan representation size for the created additional representations is set.
        /// Returns an empty string if the action was executed successfully.
        /// </summary>
        /// <param name="doc">The current document.</param>
        /// <param name="symbolId">The <see cref="ElementId"/> of the selected <see cref="FamilySymbol"/>.</param>
        /// <param name="selectedFamilySymbol">The selected <see cref="EnvPlantingFamilySymbol"/>.</param>
        /// <param name="modifyGraphRepresentationViewModel">The <see cref="ModifyGraphRepresentationViewModel"/> from the <see cref="ModifyGraphicRepresentationView"/>.</param>
        /// <param name="addedGraphicsFamilies">The <see cref="FamilyInstance"/>'s which represent the old added graphic representations.</param>
        /// <param name="symbolSizeParameter">The <see cref="EnvPlantingParameter"/> with the value of the plan representation size and the information for which <see cref="FamilyType"/> this value should be changed.</param>
        public static string SetPlanSymbolSizes(Document doc, ElementId symbolId, EnvPlantingFamilySymbol selectedFamilySymbol, ModifyGraphRepresentationViewModel modifyGraphRepresentationViewModel, List<EnvAddedGraphics> addedGraphicsFamilies, EnvPlantingParameter symbolSizeParameter)
        {
            // familyDoc is only assigned when the selected symbol qualifies and is found.
            // errorMessage is the method's only result and stays empty unless a formula assignment
            // throws.
            Document familyDoc = null;
            string errorMessage = string.Empty;

            // Default size from the dialog. It is kept unless a single-representation change is
            // requested below.
            double symbolSize = modifyGraphRepresentationViewModel.PlanSymbolSize;

            //If the change to only one representation is wished.
            if (symbolSizeParameter != null)
            {
                // An override wins over the dialog value. For example, a dialog size of 5 with a
                // parameter value of 2 writes 2.
                symbolSize = symbolSizeParameter.DoubleValue;
            }

            // True when any entry's fill-region instance list holds an instance of the selected
            // symbol, compared by UniqueId. It is evaluated once and reused both in the entry
            // condition and to choose the fill-region branch later.
            bool hasFillRegionGraphics = addedGraphicsFamilies.Any(x => x.OldFillRegionDefaultSizeFamilyInstances.Any(y => y.Symbol.UniqueId == selectedFamilySymbol.UniqueId));

            //When at least one old representation exists the symbol should be set to the new symbol size.
            if (addedGraphicsFamilies.Any(x => x.BaseFamilySymbolUniqueId == selectedFamilySymbol.UniqueId)
                || addedGraphicsFamilies.Any(x => x.FamilyInstances.Any(y => y.Symbol.UniqueId == selectedFamilySymbol.UniqueId))
                || hasFillRegionGraphics)
            {
                // symbolId and selectedFamilySymbol are used separately: the id picks the family
                // that is edited, while the UniqueId and Name of selectedFamilySymbol decide the
                // branches and the nested family names.
                FamilySymbol symbol = doc.GetElement(symbolId) as FamilySymbol;

                // When the id does not resolve to a FamilySymbol, nothing is edited and the empty
                // string is returned.
                if (symbol != null)
                {
                    //Open the familyDocument of the symbol
                    familyDoc = doc.EditFamily(symbol.Family);

                    #region Check the parameters of the geometry family
                    //Check if there is a parameter MainRegionSize available in the geometry family
                    #region Check MainRegionSize parameter
                    using (Transaction t = new Transaction(familyDoc, "transaction TransactionParameters"))
                    {
                        // Adding, regrouping and creating both parameters happen in this one
                        // transaction, so they are committed together.
                        t.Start();

                        // Remembers whether the parameter is new. Only a new parameter gets its
                        // value seeded for every family type after the commit.
                        bool hasParameterBeenAdded = false;
                        // The parameter is looked up by its StringTable name. The same lookup is
                        // repeated later in each branch before the value is written.
                        FamilyParameter mainRegionSizeFamilyParam = familyDoc.FamilyManager.get_Parameter(StringTable.jc(521925323));

                        //Add if not exists
                        if (mainRegionSizeFamilyParam == null)
                        {
                            hasParameterBeenAdded = true;

                            // Added as a type parameter (isInstance is false) with a length spec
                            // in the Geometry group.
                            mainRegionSizeFamilyParam = familyDoc.FamilyManager.AddParameter(StringTable.jc(521925323),
                                GroupTypeId.Geometry, SpecTypeId.Length, false);
                        }
                        else
                        {
                            //Move to group "Geometry" if necessary
                            if (!string.Equals(mainRegionSizeFamilyParam.Definition.GetGroupTypeId().TypeId, GroupTypeId.Geometry.TypeId))
                            {
                                // Only an InternalDefinition can be regrouped. A definition that
                                // does not cast to it keeps its current group.
                                InternalDefinition mainRegionSizeDefinition = mainRegionSizeFamilyParam.Definition as InternalDefinition;

                                if (mainRegionSizeDefinition != null)
                                {
                                    mainRegionSizeDefinition.SetGroupTypeId(GroupTypeId.Geometry);
                                }
                            }
                        }

                        // Second parameter, the one that later receives the formula. Unlike the
                        // first, an existing one is never moved to another group.
                        FamilyParameter oldFillRegionDefaultSizeFamilyParam = familyDoc.FamilyManager.get_Parameter(StringTable.jc(521925373));

                        if (oldFillRegionDefaultSizeFamilyParam == null)
                        {
                            oldFillRegionDefaultSizeFamilyParam = familyDoc.FamilyManager.AddParameter(StringTable.jc(521925373),
                                new ForgeTypeId(string.Empty), SpecTypeId.Length, false);
                        }
                        // The commit must come before SetPlanSymbolSizesForAllFamilyTypes, which
                        // starts its own transactions on the same document, and a second
                        // Transaction cannot be started while one is still open there.
                        t.Commit();

                        //Change value for all family types if parameter has been added before
                        if (hasParameterBeenAdded)
                        {
                            // With a single family type the seeding is skipped, so a newly added
                            // parameter is only written by the later Set calls, and only when
                            // symbolSize is nonzero.
                            if (familyDoc.FamilyManager.Types.Size > 1)
                                SetPlanSymbolSizesForAllFamilyTypes(familyDoc, mainRegionSizeFamilyParam);
                        }
                    }
                    #endregion

                    #region Set current family type back to first item
                    using (Transaction t = new Transaction(familyDoc, "transaction set current family type back to first item"))
                    {
                        t.Start();

                        // After the per-type loop the current type can be any type. Resetting it
                        // to the type named "Standard" makes the later Set and SetFormula calls
                        // act on that type. With a single type, or when no type has that name, the
                        // current type is left as it is.
                        if (familyDoc.FamilyManager.Types.Size > 1)
                        {
                            // The name comparison is exact and case-sensitive, and the first
                            // matching type is used.
                            FamilyType standardType = familyDoc.FamilyManager.Types
                                .Cast<FamilyType>()
                                .Where(x => x.Name == "Standard")
                                .FirstOrDefault();

                            if (standardType != null)
                                familyDoc.FamilyManager.CurrentType = standardType;
                        }

                        t.Commit();
                    }
                    #endregion
                    #endregion

                    //Symbol is NOT a filled region
                    if (addedGraphicsFamilies.Any(x => x.BaseFamilySymbolUniqueId == selectedFamilySymbol.UniqueId))
                    {
                        // Collects nested families named exactly like the selected symbol, or that
                        // name with the AddTreeTypeOnlyForScheduleNameSuffix constant put in
                        // front. Every family found runs the whole body below, so the value and
                        // formula are written once per family and the last successful SetFormula
                        // determines the final formula.
                        IEnumerable<Element> elementsFamily = new FilteredElementCollector(familyDoc).OfClass(typeof(Family))
                                    .Where(x => x.Name == selectedFamilySymbol.Name ||
                                    x.Name == ScheduleActionTypes.AddTreeTypeOnlyForScheduleNameSuffix + selectedFamilySymbol.Name);

                        foreach (Element elemFamily in elementsFamily)
                        {
                            Family fam = elemFamily as Family;
                            if (fam != null)
                            {
                                //Set the main region family
                                clOldConnector arg = new clOldConnector(familyDoc);

                                //Calculate radius of bounding box
                                EnvBoundingBox envBoundingBox = new EnvBoundingBox(fam, BBMode.Mode2D);

                                // The DifferXY of the family's 2D bounding box is the extent that
                                // becomes the numeric part of the formula.
                                double boundingBoxSize = envBoundingBox.DifferXY;

                                //Convert bounding box length to internal length unit (needed for revit family parameters)
                                boundingBoxSize = arg.ConvertFromInternalUnits(familyDoc, boundingBoxSize, InternalUnitType.UT_Length);

                                FamilyParameter geometryFamParam = familyDoc.FamilyManager.get_Parameter(StringTable.jc(521925323));

                                if (geometryFamParam != null)
                                {
                                    // A size of 0 is treated as no size given, and the parameter
                                    // keeps its current value. For example, a dialog size of 0
                                    // with no override leaves it unchanged.
                                    if (symbolSize != 0)
                                    {
                                        using (Transaction t = new Transaction(familyDoc, StringTable.jc(521925258)))
                                        {
                                            t.Start();

                                            // FamilyManager.Set writes only the current family
                                            // type, which is why the current type was reset
                                            // beforehand.
                                            familyDoc.FamilyManager.Set(geometryFamParam, symbolSize);

                                            t.Commit();
                                        }
                                    }
                                }

                                //Set the OldFillRegionDefaultSize family parameter
                                FamilyParameter oldDefaultSizeFamParam = familyDoc.FamilyManager.get_Parameter(StringTable.jc(521925373));
                                var arrowSizeParam = familyDoc.FamilyManager.get_Parameter(BuiltInParameter.SPLINE_PATTERN_TEXT);
                                // Only the parameter's name is used, so the formula refers to it
                                // by name rather than by value.
                                string paramArrowSizeName = arrowSizeParam.Definition.Name;

                                if (oldDefaultSizeFamParam != null)
                                {
                                    if (oldDefaultSizeFamParam.CanAssignFormula)
                                    {
                                        try
                                        {
                                            using (Transaction t = new Transaction(familyDoc, StringTable.jc(521925300)))
                                            {
                                                t.Start();

                                                // double.ToString follows the current culture, so
                                                // under a comma-decimal culture 2.5 prints as "2,5".
                                                // The Replace turns it into "2.5", and with a
                                                // parameter named H the formula reads "2.5 + H / 2",
                                                // which by operator precedence is 2.5 plus half of
                                                // H.
                                                string formula = boundingBoxSize.ToString().Replace(',', '.') + " + " + paramArrowSizeName + " / 2";

                                                familyDoc.FamilyManager.SetFormula(oldDefaultSizeFamParam, formula);

                                                t.Commit();
                                            }
                                        }
                                        catch (Exception) //e.g. when formula already exists
                                        {
                                            // The throw disposes the uncommitted transaction,
                                            // which rolls the formula change back. Processing goes
                                            // on, and only the localized message is kept, replaced
                                            // by any later failure.
                                            errorMessage = Localizer.jm(StringTable.jc(521928051));
                                        }
                                    }
                                }

                                // The family's first type stands for the whole nested family. Its
                                // parameter is the one linked to the host parameter.
                                FamilySymbol famSymb = familyDoc.GetElement(fam.GetFamilySymbolIds().First()) as FamilySymbol;
                                Parameter dimensionArrowParameter = famSymb.get_Parameter(BuiltInParameter.SPLINE_PATTERN_TEXT);

                                if (dimensionArrowParameter != null && oldDefaultSizeFamParam != null)
                                {
                                    using (Transaction t = new Transaction(familyDoc, StringTable.jc(521927954)))
                                    {
                                        t.Start();

                                        // Associating the nested type's parameter with the host
                                        // parameter makes the formula result drive that value in
                                        // the nested family.
                                        familyDoc.FamilyManager.AssociateElementParameterToFamilyParameter(dimensionArrowParameter, oldDefaultSizeFamParam);

                                        t.Commit();
                                    }
                                }

                                //Change parameters of dummy family (in schedules)
                                if (addedGraphicsFamilies.Any(x => x.FamilyInstances.Any(y => y.Symbol.UniqueId == selectedFamilySymbol.UniqueId)))
                                {
                                    //Open dummy family
                                    Element dummyFam = new FilteredElementCollector(familyDoc).OfClass(typeof(Family))
                                        .Where(x => x.Name == ScheduleActionTypes.AddTreeTypeOnlyForScheduleNameSuffix + selectedFamilySymbol.Name)
                                        .FirstOrDefault();

                                    // The prefixed family may not exist, in which case the
                                    // association is skipped.
                                    Family HelpFam = dummyFam as Family;
                                    if (HelpFam != null)
                                    {
                                        FamilySymbol HelpFamSymb = familyDoc.GetElement(HelpFam.GetFamilySymbolIds().First()) as FamilySymbol;
                                        Parameter HelpDimensionArrowParameter = HelpFamSymb.get_Parameter(BuiltInParameter.SPLINE_PATTERN_TEXT);

                                        if (HelpDimensionArrowParameter != null && oldDefaultSizeFamParam != null)
                                        {
                                            using (Transaction t = new Transaction(familyDoc, StringTable.jc(521927954)))
                                            {
                                                t.Start();

                                                familyDoc.FamilyManager.AssociateElementParameterToFamilyParameter(HelpDimensionArrowParameter, oldDefaultSizeFamParam);

                                                t.Commit();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //Symbol is a filled region
                    else
                    {
                        // Reached when the selected symbol is not the base of any entry. This path
                        // handles symbols found among the fill-region instances.
                        if (hasFillRegionGraphics)
                        {
                            // Gathers the family names of the fill-region instances of every
                            // entry, not only those of the selected symbol. Duplicate names do no
                            // harm because they are only used in a Contains test.
                            IEnumerable<string> fillRegionFamilyNames = addedGraphicsFamilies
                                .Where(x => x.OldFillRegionDefaultSizeFamilyInstances.Any())
                                .SelectMany(x => x.OldFillRegionDefaultSizeFamilyInstances.Select(y => y.Symbol.FamilyName));

                            if (fillRegionFamilyNames != null)
                            {
                                // Nested families in the edited family document whose names appear
                                // among those fill-region names.
                                List<Family> fillRegionFamilies = new FilteredElementCollector(familyDoc).OfClass(typeof(Family))
                                    .Cast<Family>()
                                    .Where(x => fillRegionFamilyNames.Contains(x.Name))
                                    .ToList();

                                if (fillRegionFamilies.Any())
                                {
                                    clOldConnector arg = new clOldConnector(familyDoc);

                                    //Calculate the common bounding box of all filled region families
                                    EnvBoundingBox envBoundingBox = new EnvBoundingBox(fillRegionFamilies);

                                    // One extent for all matched fill-region families together, so
                                    // a single formula serves all of them.
                                    double boundingBoxSize = envBoundingBox.DifferXY;

                                    boundingBoxSize = arg.ConvertFromInternalUnits(familyDoc, boundingBoxSize, InternalUnitType.UT_Length);

                                    FamilyParameter geometryFamParam = familyDoc.FamilyManager.get_Parameter(StringTable.jc(521925323));

                                    if (geometryFamParam != null)
                                    {
                                        if (symbolSize != 0)
                                        {
                                            using (Transaction t = new Transaction(familyDoc, StringTable.jc(521925258)))
                                            {
                                                t.Start();

                                                familyDoc.FamilyManager.Set(geometryFamParam, symbolSize);

                                                t.Commit();
                                            }
                                        }
                                    }

                                    // From here on the steps mirror the first branch: set the
                                    // size, build the formula, then associate the nested
                                    // parameters.
                                    FamilyParameter oldDefaultSizeFamParam = familyDoc.FamilyManager.get_Parameter(StringTable.jc(521925373));
                                    var arrowSizeParam = familyDoc.FamilyManager.get_Parameter(BuiltInParameter.SPLINE_PATTERN_TEXT);
                                    string paramArrowSizeName = arrowSizeParam.Definition.Name;

                                    if (oldDefaultSizeFamParam != null)
                                    {
                                        if (oldDefaultSizeFamParam.CanAssignFormula)
                                        {
                                            try
                                            {
                                                using (Transaction t = new Transaction(familyDoc, StringTable.jc(521925300)))
                                                {
                                                    t.Start();

                                                    string formula = boundingBoxSize.ToString().Replace(',', '.') + " + " + paramArrowSizeName + " / 2";

                                                    familyDoc.FamilyManager.SetFormula(oldDefaultSizeFamParam, formula);

                                                    t.Commit();
                                                }
                                            }
                                            catch (Exception) //e.g. when formula already exists
                                            {
                                                errorMessage = Localizer.jm(StringTable.jc(521928051));
                                            }
                                        }
                                    }

                                    // The parameter of every fill-region family's first type is
                                    // linked to the same host parameter, so all of them follow one
                                    // formula value.
                                    foreach (Family fillRegionFamily in fillRegionFamilies)
                                    {
                                        FamilySymbol famSymb = familyDoc.GetElement(fillRegionFamily.GetFamilySymbolIds().First()) as FamilySymbol;
                                        Parameter dimensionArrowParameter = famSymb.get_Parameter(BuiltInParameter.SPLINE_PATTERN_TEXT);

                                        if (dimensionArrowParameter != null && oldDefaultSizeFamParam != null)
                                        {
                                            using (Transaction t = new Transaction(familyDoc, StringTable.jc(521927954)))
                                            {
                                                t.Start();

                                                familyDoc.FamilyManager.AssociateElementParameterToFamilyParameter(dimensionArrowParameter, oldDefaultSizeFamParam);

                                                t.Commit();
                                            }
                                        }
                                    }

                                    //Change parameters of dummy family (in schedules)
                                    if (addedGraphicsFamilies.Any(x => x.FamilyInstances.Any(y => y.Symbol.UniqueId == selectedFamilySymbol.UniqueId)))
                                    {
                                        Element dummyFam = new FilteredElementCollector(familyDoc).OfClass(typeof(Family))
                                            .Where(x => x.Name == ScheduleActionTypes.AddTreeTypeOnlyForScheduleNameSuffix + selectedFamilySymbol.Name)
                                            .FirstOrDefault();

                                        Family HelpFam = dummyFam as Family;
                                        if (HelpFam != null)
                                        {
                                            FamilySymbol HelpFamSymb = familyDoc.GetElement(HelpFam.GetFamilySymbolIds().First()) as FamilySymbol;
                                            Parameter HelpDimensionArrowParameter = HelpFamSymb.get_Parameter(BuiltInParameter.SPLINE_PATTERN_TEXT);

                                            if (HelpDimensionArrowParameter != null && oldDefaultSizeFamParam != null)
                                            {
                                                using (Transaction t = new Transaction(familyDoc, StringTable.jc(521927954)))
                                                {
                                                    t.Start();

                                                    familyDoc.FamilyManager.AssociateElementParameterToFamilyParameter(HelpDimensionArrowParameter, oldDefaultSizeFamParam);

                                                    t.Commit();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The remaining case, where the entry condition held only because the
                            // selected symbol occurs among the added instances. This check tests
                            // whether any entry has any instance at all.
                            if (addedGraphicsFamilies.Any(x => x.FamilyInstances.Any()))
                            {
                                // The nested family named exactly like the selected symbol.
                                // Without it nothing is edited here and the family is still
                                // reloaded.
                                Element element = new FilteredElementCollector(familyDoc)
                                    .OfClass(typeof(Family))
                                    .Where(x => x.Name == selectedFamilySymbol.Name)
                                    .FirstOrDefault();

                                Family family = element as Family;

                                if (family != null)
                                {
                                    // Fallback extent, used when no prefixed family with a nonzero
                                    // extent is found. It is still converted below before it
                                    // enters the formula.
                                    double boundingBoxSize = 3.28;

                                    //Use the size of the geometry family if available
                                    if (addedGraphicsFamilies.Any(x => x.OldFillRegionDefaultSizeFamilyInstances.Any()))
                                    {
                                        Element geometryElement = new FilteredElementCollector(familyDoc)
                                            .OfClass(typeof(Family))
                                            .Where(x => x.Name == ScheduleActionTypes.AddTreeTypeOnlyForScheduleNameSuffix + selectedFamilySymbol.Name)
                                            .FirstOrDefault();

                                        Family geometryFamily = geometryElement as Family;

                                        if (geometryFamily != null)
                                        {
                                            // This branch measures in 3D mode, whereas the first
                                            // branch uses 2D.
                                            EnvBoundingBox envBoundingBox = new EnvBoundingBox(geometryFamily, BBMode.Mode3D);

                                            // A zero extent keeps the 3.28 fallback, so the
                                            // formula never starts from 0 on this path.
                                            if (envBoundingBox.DifferXY != 0)
                                            {
                                                boundingBoxSize = envBoundingBox.DifferXY;
                                            }
                                        }
                                    }

                                    clOldConnector arg = new clOldConnector(familyDoc);

                                    boundingBoxSize = arg.ConvertFromInternalUnits(familyDoc, boundingBoxSize, InternalUnitType.UT_Length);

                                    FamilyParameter geometryFamParam = familyDoc.FamilyManager.get_Parameter(StringTable.jc(521925323));

                                    if (geometryFamParam != null)
                                    {
                                        if (symbolSize != 0)
                                        {
                                            using (Transaction t = new Transaction(familyDoc, StringTable.jc(521925258)))
                                            {
                                                t.Start();

                                                familyDoc.FamilyManager.Set(geometryFamParam, symbolSize);

                                                t.Commit();
                                            }
                                        }
                                    }

                                    FamilyParameter oldDefaultSizeFamParam = familyDoc.FamilyManager.get_Parameter(StringTable.jc(521925373));
                                    var arrowSizeParam = familyDoc.FamilyManager.get_Parameter(BuiltInParameter.SPLINE_PATTERN_TEXT);
                                    string paramArrowSizeName = arrowSizeParam.Definition.Name;

                                    if (oldDefaultSizeFamParam != null)
                                    {
                                        if (oldDefaultSizeFamParam.CanAssignFormula)
                                        {
                                            try
                                            {
                                                using (Transaction t = new Transaction(familyDoc, StringTable.jc(521925300)))
                                                {
                                                    t.Start();

                                                    string formula = boundingBoxSize.ToString().Replace(',', '.') + " + " + paramArrowSizeName + " / 2";

                                                    familyDoc.FamilyManager.SetFormula(oldDefaultSizeFamParam, formula);

                                                    t.Commit();
                                                }
                                            }
                                            catch (Exception) //e.g. when formula already exists
                                            {
                                                errorMessage = Localizer.jm(StringTable.jc(521928051));
                                            }
                                        }
                                    }

                                    FamilySymbol famSymb = familyDoc.GetElement(family.GetFamilySymbolIds().First()) as FamilySymbol;
                                    Parameter dimensionArrowParameter = famSymb.get_Parameter(BuiltInParameter.SPLINE_PATTERN_TEXT);

                                    if (dimensionArrowParameter != null && oldDefaultSizeFamParam != null)
                                    {
                                        using (Transaction t = new Transaction(familyDoc, StringTable.jc(521927954)))
                                        {
                                            t.Start();

                                            familyDoc.FamilyManager.AssociateElementParameterToFamilyParameter(dimensionArrowParameter, oldDefaultSizeFamParam);

                                            t.Commit();
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // fam2 stays null when loading fails, and the view refresh below depends on
                    // it.
                    Family fam2 = null;
                    try
                    {
                        // Loads the edited family back into the project. The FamilyLoadOption
                        // instance decides how an already loaded family is handled.
                        fam2 = familyDoc.LoadFamily(doc, new FamilyLoadOption());
                        // Closes the family document without saving, since the changes now live in
                        // the project. When LoadFamily throws, this Close is skipped and
                        // errorMessage is not changed.
                        familyDoc.Close(false); //closing document after LOADING
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // The refresh only runs after a successful load.
                        if (fam2 != null)
                        {
                            //Update the model (need to be applied on the family instance, otherwise the changes will be applied after restart only)
                            var uidoc = new UIDocument(doc);

                            uidoc.RefreshActiveView();
                        }
                    }
                }
            }

            // Empty when everything succeeded or nothing qualified. Otherwise it holds the message
            // from the last failed formula assignment.
            return errorMessage;
        }

        /// <summary>
        /// Sets the same value for all family types as actual family type.
        /// </summary>
        /// <param name="symbol">The family document of the selected <see cref="FamilySymbol"/>.</param>
        /// <param name="famParam">The <see cref="FamilyParameter"/> of the selected <see cref="FamilySymbol"/>.</param>
        private static void SetPlanSymbolSizesForAllFamilyTypes(Document symbol, FamilyParameter famParam)
        {
            // FamilyManager.Set only affects the current type, so each type is made current in one
            // transaction and written in a second one. Every type receives the fixed value 3.28,
            // whatever the previous current type held. Afterwards the last type stays current,
            // which is why the caller resets the current type afterwards.
            foreach (FamilyType type in symbol.FamilyManager.Types)
            {
                //Set the current type
                using (Transaction t = new Transaction(symbol, "transaction set current family type back to first item"))
                {
                    t.Start();

                    symbol.FamilyManager.CurrentType = type;

                    t.Commit();
                }

                //Set the value
                using (Transaction t = new Transaction(symbol, "transaction set current family type back to first item"))
                {
                    t.Start();

                    symbol.FamilyManager.Set(famParam, 3.28);

                    t.Commit();
                }
            }
        }

        /// <summary>
        /// Opens the family document of geometryFamily from familyDocument and sets its
        /// SPLINE_PATTERN_TEXT family parameter to mainRegionSize on the current type. It then
        /// loads the family back into familyDocument and closes the copy without saving. When the
        /// parameter is missing, the transaction commits without changes and the family is still
        /// reloaded. The value is passed straight to Set, so it must already be in internal units.
        /// </summary>
        public static void SetHeightInsideFamily(Autodesk.Revit.DB.Document familyDocument, Autodesk.Revit.DB.Family geometryFamily, double mainRegionSize)
        {
            var newFamilyDocument = familyDocument.EditFamily(geometryFamily);

            using (Transaction t = new Transaction(newFamilyDocument, "Transaction Set height"))
            {
                t.Start();
                var paraHeight = newFamilyDocument.FamilyManager.get_Parameter(BuiltInParameter.SPLINE_PATTERN_TEXT);

                if (paraHeight != null)
                {
                    newFamilyDocument.FamilyManager.Set(paraHeight, mainRegionSize);
                }

                t.Commit();
            }

            newFamilyDocument.LoadFamily(familyDocument, new FamilyLoadOption());
            newFamilyDocument.Close(false);
        }

        /// <summary>
        /// Copies the SPLINE_PATTERN_TEXT value of the first type of existing2DFamily into the same
        /// family parameter of filledRegionFamily, then loads filledRegionFamily back into
        /// familyDocument. AsDouble and FamilyManager.Set both use internal units, so the number
        /// passes through unchanged. When any lookup fails, nothing is opened or loaded.
        /// </summary>
        public static void SetHeightInsideFilledRegion(Autodesk.Revit.DB.Document familyDocument, Autodesk.Revit.DB.Family filledRegionFamily, Autodesk.Revit.DB.Family existing2DFamily)
        {
            double instUse;
            // FirstOrDefault yields null for a family without types, and the check below catches
            // that case.
            ElementId existingFamElemId = existing2DFamily.GetFamilySymbolIds().FirstOrDefault();
            if (existingFamElemId != null)
            {
                Element existingFamElem = familyDocument.GetElement(existingFamElemId);
                if (existingFamElem != null)
                {
                    var existingFamSym = existingFamElem as FamilySymbol;
                    if (existingFamSym != null)
                    {
                        // The value read from the parameter replaces this initial 0 before
                        // anything is written.
                        instUse = 0;

                        Parameter par = existingFamSym.get_Parameter(BuiltInParameter.SPLINE_PATTERN_TEXT);
                        if (par != null)
                        {
                            instUse = par.AsDouble();

                            // The filled-region family is only opened once a source value exists.
                            var newFamilyDocument = familyDocument.EditFamily(filledRegionFamily);

                            using (Transaction t = new Transaction(newFamilyDocument, "Transaction Set height"))
                            {
                                t.Start();

                                // When the opened family lacks this parameter, the transaction
                                // commits with no change and the family is still reloaded.
                                FamilyParameter hieghtParam = newFamilyDocument.FamilyManager.get_Parameter(BuiltInParameter.SPLINE_PATTERN_TEXT);
                                if (hieghtParam != null)
                                    newFamilyDocument.FamilyManager.Set(hieghtParam, instUse);

                                t.Commit();
                            }

                            newFamilyDocument.LoadFamily(familyDocument, new FamilyLoadOption());
                            newFamilyDocument.Close(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places a temporary instance of the symbol at the origin and switches it to each type of
        /// its family. It reads each type's bounding box and tracks the largest X or Y extent,
        /// starting from getMaxXY, so that running maximum can never drop below the input. The
        /// group is rolled back, so the model ends unchanged. The result is true when the largest
        /// extent exceeds getMaxXY by more than 0.016404. For example, with getMaxXY 3.0 a largest
        /// extent of 3.01 gives false and 3.02 gives true.
        /// </summary>
        internal static bool ExceedsSize(Document doc, ElementId SymbIds, double getMaxXY)
        {
            FamilyInstance instance;
            BoundingBoxXYZ retBB;
            double getMaxXYChk = getMaxXY;

            var FS = doc.GetElement(SymbIds) as FamilySymbol;

            TransactionGroup transGr = new TransactionGroup(doc);
            try
            {
                // The group bundles the placement and type-change transactions so the single
                // RollBack below undoes all of them.
                transGr.Start(StringTable.jc(521927968));

                instance = null;

                // When placement throws, instance stays null, the measuring loop is skipped and
                // the method returns false.
                try
                {
                    using (Transaction trans = new Transaction(doc))
                    {
                        trans.Start(StringTable.jc(521928147));

                        instance = doc.Create.NewFamilyInstance(XYZ.Zero, FS, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                        trans.Commit();
                    }
                }
                catch (Exception)
                {
                }

                if (instance != null)
                {
                    FamilySymbol fs = instance.Symbol;
                    Family fm = fs.Family;

                    foreach (ElementId eid in fm.GetFamilySymbolIds())
                    {
                        using (Transaction transaction = new Transaction(doc))
                        {
                            // Each type change is committed on its own, so the bounding box read
                            // afterwards reflects the regenerated geometry of that type.
                            transaction.Start(StringTable.jc(521928184));

                            //Test if family could change type ids
                            instance.ChangeTypeId(eid);

                            transaction.Commit();
                        }

                        retBB = instance.get_BoundingBox(null);

                        //Check if boundingbox is not null
                        if (retBB != null)
                        {
                            // Only the horizontal extents count. The Z extent is ignored.
                            double retBB_size_X = retBB.Max.X - retBB.Min.X;
                            double retBB_size_Y = retBB.Max.Y - retBB.Min.Y;

                            // For example, with getMaxXY 3.0 and extents X 2.5 and Y 3.2, the
                            // running maximum becomes 3.2.
                            getMaxXYChk = Math.Max(getMaxXYChk, Math.Max(retBB_size_X, retBB_size_Y));
                        }
                    }
                }
                // Undoes the temporary instance and all of its type changes.
                transGr.RollBack();
            }
            finally
            {
                // Disposing in finally releases the group even when an exception skips the
                // RollBack.
                transGr.Dispose();
            }

            // The difference is never negative because the running maximum started at getMaxXY.
            // Only an excess above the 0.016404 tolerance counts.
            return getMaxXYChk - getMaxXY > 0.016404;
        }
    }
}
