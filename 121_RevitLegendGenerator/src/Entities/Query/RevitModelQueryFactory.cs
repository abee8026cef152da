/*
 * Builds the Revit element filters the generator uses to find things by class, category and
 * built-in parameter values. These include the thumbnail instance, the floor plan view and the
 * centre reference planes in a family document, and the range legend symbols, legend components
 * and tags in a project. Each call returns a new filter, which the callers pass to a
 * FilteredElementCollector.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Query
{
    public class RevitModelQueryFactory : IModelQueryFactory
    {
        public ElementFilter CreateMaterialSymbolThumbnailElement()
        {
            // Matches by family name through ELEM_FAMILY_PARAM. Together with the class and
            // category filters, it limits the result to placed generic-model instances of the
            // thumbnail family.
            var familyParamRule =
                ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(BuiltInParameter.ELEM_FAMILY_PARAM),
                                                            "MaterialSymbolThumbnail");

            return new LogicalAndFilter(new List<ElementFilter>
                                        {
                                            new ElementClassFilter(typeof(FamilyInstance)),
                                            new ElementCategoryFilter(BuiltInCategory.OST_GenericModel),
                                            new ElementParameterFilter(familyParamRule)
                                        });
        }

        public ElementFilter CreateFloorPlanViewsFilter()
        {
            // Keeps plan views whose view family type parameter equals "FloorPlan". The class
            // filter alone would also let in other kinds of ViewPlan.
            var viewFamilyTypeParamFilterRule = 
                ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(BuiltInParameter.VIEW_FAMILY_TYPE),
                                                            "FloorPlan");

            return new LogicalAndFilter(new ElementClassFilter(typeof(ViewPlan)), 
                new ElementParameterFilter(viewFamilyTypeParamFilterRule));
        }

        public ElementFilter CreateCenterLeftToRightReferencePlaneElementFilter()
        {
            // The two centre-plane filters differ only in the integer they match on the reference
            // plane's DATUM_OFFSET_PARAM.
            return CreateFilterFor3DDepthReferencePlaneWithOffset(1);
        }

        public ElementFilter CreateCenterFrontToBackReferencePlaneElementFilter()
        {
            return CreateFilterFor3DDepthReferencePlaneWithOffset(4);
        }

        public ElementFilter CreateRangeLegendSymbolsFilter()
        {
            // A begins-with rule on the family name catches the prefix alone and every numbered
            // variant. The family factory reads these names to pick the first unused one.
            var rangeSymbolParamRule =
                ParameterFilterRuleFactory.CreateBeginsWithRule(new ElementId(BuiltInParameter.ELEM_FAMILY_PARAM),
                                                                LocalizedStrings.LegendNamePrefix());
            return new LogicalAndFilter(new List<ElementFilter>
                                        {
                                            new ElementClassFilter(typeof(FamilySymbol)),
                                            new ElementCategoryFilter(BuiltInCategory.OST_Site),
                                            new ElementParameterFilter(rangeSymbolParamRule)
                                        });
        }

        public ElementFilter CreateLegendComponentFilter()
        {
            return new ElementCategoryFilter(BuiltInCategory.OST_LegendComponents);
        }

        public ElementFilter CreateRangeLegendComponentFilter()
        {
            // Uses a contains rule on the symbol's family name instead of begins-with, so it also
            // matches names where the prefix is not at the start.
            var rangeSymbolParamRule =
                ParameterFilterRuleFactory.CreateContainsRule(new ElementId(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM),
                                                              LocalizedStrings.LegendNamePrefix());
            return new LogicalAndFilter(CreateLegendComponentFilter(),
                                        new ElementParameterFilter(rangeSymbolParamRule));
        }

        public ElementFilter CreateTagsFilter()
        {
            // Matches every IndependentTag in the collected scope, whatever it tags.
            return new ElementClassFilter(typeof(IndependentTag));
        }

        private static ElementFilter CreateFilterFor3DDepthReferencePlaneWithOffset(int reflAxisOffsetIndex)
        {
            var rangeSymbolParamRule =
                ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(BuiltInParameter.DATUM_OFFSET_PARAM),
                                                            reflAxisOffsetIndex);

            return new LogicalAndFilter(new ElementClassFilter(typeof(ReferencePlane)),
                                               new ElementParameterFilter(rangeSymbolParamRule));
        }
    }
}
