/*
 * Builds the Revit element filters used to find this tool's elements: isogypsum curves, floors,
 * floors or roofs, graphics styles, sketch planes and the reference planes belonging to one
 * isogypsum elevation. Filters are returned unattached, so callers pass them to a collector or, as
 * the floors updater does, return them as a trigger filter.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;


namespace AI.RevitFloorIsogypsumGenerator.Entities.Model
{
    public class RevitModelQueryFactory : IModelQueryFactory
    {
        private readonly IIsogypsumReferencePlaneName isogypsumReferencePlaneName;


        public RevitModelQueryFactory(IIsogypsumReferencePlaneName isogypsumReferencePlaneName)
        {
            this.isogypsumReferencePlaneName = isogypsumReferencePlaneName;
        }


        /// <summary>
        /// Returns every sketch plane; the document and elevation arguments are not used.
        /// </summary>
        public ElementFilter CreateIsogypsumSketchPlaneFilter(Document document, double elevation)
        {
            return new ElementClassFilter(typeof(SketchPlane));
        }

        public ElementFilter CreateIsogypsumReferencePlaneFilter(Document document, double elevation)
        {
            // Matches reference planes whose name starts with the name produced for this
            // elevation.
            var filter = new LogicalAndFilter(
                new ElementClassFilter(typeof(ReferencePlane)),
                CreateIsogypsumsElevationFilter(document, elevation));
            return filter;
        }

        public ElementFilter CreateIsogypsumsFilter()
        {
            // An isogypsum is any element in the Lines category that carries data of the isogypsum
            // extensible-storage schema.
            var filter = new LogicalAndFilter(
                new ElementCategoryFilter(BuiltInCategory.OST_Lines),
                new ExtensibleStorageFilter(new Guid(Properties.Resources.IsogypsumSchemaId)));
            return filter;
        }

        public ElementFilter CreateFloorsFilter()
        {
            return new ElementClassFilter(typeof(Floor));
        }

        public ElementFilter CreateFloorOrRoofFilter()
        {
            var typesFilter = new List<Type>
                {
                    typeof(Floor),
                    typeof(RoofBase)
                };
            var filter = new ElementMulticlassFilter(typesFilter);

            return filter;
        }

        public ElementFilter CreateGraphicsStylesFilter()
        {
            return new ElementClassFilter(typeof(GraphicsStyle));
        }


        private ElementFilter CreateIsogypsumsElevationFilter(Document document, double elevation)
        {
            var isogypsumsName = isogypsumReferencePlaneName.GetName(document, elevation);
            // The rule reads the datum name parameter and compares case-insensitively, because the
            // last argument turns case sensitivity off.
            var rule = ParameterFilterRuleFactory.CreateBeginsWithRule(new ElementId((int)BuiltInParameter.DATUM_TEXT), isogypsumsName, false);
            var filter = new ElementParameterFilter(rule);
            return filter;
        }
    }
}
