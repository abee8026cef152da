/*
 * Builds a grid of thumbnail copies inside an open family document and chains each copy to the
 * previous one with reference planes and labelled dimensions, so family parameters drive the
 * spacing. CreateContent first writes the size and gap parameters, then takes the two centre
 * reference planes as the heads of two reference chains. Each loop pass adds one copy stepped
 * along negative Y and one stepped along positive X. For each copy it copies the source thumbnail,
 * binds its parameters, adds a reference plane at the offset, aligns two faces of the copy to that
 * plane and to a centre plane, and dimensions the new plane against the last plane in its chain.
 * Every edit runs in its own committed transaction, and lookups re-query the document on each call
 * instead of caching elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitLegendGenerator.Entities.Query;
using RevitLegendGenerator.Entities.Options;
using RevitLegendGenerator.Entities.Transactions;
using RevitLegendGenerator.Utils.Extensions;

namespace RevitLegendGenerator.Entities.LegendFamily
{
    public class RevitLegendFamilyContent : ILegendFamilyContent
    {
        /// <summary>
        /// Supplies the filters that find the source thumbnail, the floor plan view and the two
        /// centre reference planes.
        /// </summary>
        private readonly IModelQueryFactory _modelQueryFactory;
        private readonly ITransactionFactory _transactionFactory;

        //A really big number which guarantees we won't have a reference plane directly perpendicular with the reference plane Center Left-Right.
        // No Thumbnail will have a width/height of 10m.
        private readonly double BIG_NUMBER = UnitUtils.ConvertToInternalUnits(10, UnitTypeId.Meters);

        public RevitLegendFamilyContent(IModelQueryFactory modelQueryFactory, ITransactionFactory transactionFactory)
        {
            _modelQueryFactory = modelQueryFactory;
            _transactionFactory = transactionFactory;
        }

        /// <summary>
        /// A thumbnailsCount of 0 or 1 adds no copies. Each pass adds two copies, so
        /// thumbnailsCount = 3 runs two passes and makes four copies besides the source. With
        /// Height 1 and Gap 0.5, the copies along Y land at -1.5 and -3.0.
        /// </summary>
        public void CreateContent(Document familyDocument, ThumbnailOptions thumbnailOptions, int thumbnailsCount)
        {
            // Must run before any dimension is labelled: the gap parameters it writes equal the
            // step used for the copy offsets, so each label matches the distance it is put on.
            SetThumbnailParameters(familyDocument, thumbnailOptions);

            //Source thumbnail is the first thumbnail, the other ones are copies of this one.
            var horizontalReferenceArray = new List<Reference>{ new(GetReferencePlaneElemCenterFrontToBack(familyDocument)) };
            // Each list starts with a fixed centre plane, and each later entry is the plane of the
            // newest copy in that direction; the list count also serves as the step multiplier and
            // the ThumbnailN number.
            var verticalReferenceArray = new List<Reference> { new(GetCenterLeftToRightReferencePlaneElement(familyDocument)) };

            for (int i = 1; i < thumbnailsCount; i++)
            {
                SetThumbnailOnTheRightSide(familyDocument, thumbnailOptions, horizontalReferenceArray);
                SetThumbnailBelow(familyDocument, thumbnailOptions, verticalReferenceArray);
            }
        }

        private void SetThumbnailOnTheRightSide(
            Document familyDocument,
            ThumbnailOptions thumbnailOptions,
            ICollection<Reference> horizontalReferenceArray)
        {
            // The source is looked up again on every call, and the offset is measured from it, not
            // from the previous copy, which is why it is multiplied by the count.
            var thumbnailElemId = GetThumbnail(familyDocument);
            var gap = thumbnailOptions.Height + thumbnailOptions.Gap;
            var thumbnailCount = horizontalReferenceArray.Count;

            var direction = -thumbnailCount * gap * XYZ.BasisY;
            var thumbnail = CreateThumbnailCopy(familyDocument, thumbnailElemId, direction);

            // Both copies made in one loop pass see the same count, so they bind to the same
            // ThumbnailN parameter; the second call finds it instead of adding it.
            SetTagOrientationParameter(thumbnail, thumbnailCount + 1);
            SetThumbnailMaterial(thumbnail, "FlipHorizontalVertical");

            var referencePlane = CreateVerticalCopyReferencePlane(familyDocument, direction);
            CreateThumbnailCopiesOnPositionLinearArray(thumbnail, referencePlane, true);

            // The new plane is dimensioned against the last plane in the chain, not the centre, so
            // every step gets its own labelled dimension.
            CreateVerticalAlignmentWithBothThumbnails(familyDocument, new Reference(referencePlane), horizontalReferenceArray.Last());
            // Appended only after dimensioning, because Last() must still return the previous
            // plane at that point.
            horizontalReferenceArray.Add(new Reference(referencePlane));
        }

        private void SetThumbnailBelow(
            Document familyDocument,
            ThumbnailOptions thumbnailOptions,
            ICollection<Reference> verticalReferenceArray)
        {
            var thumbnailElemId = GetThumbnail(familyDocument);
            var gap = thumbnailOptions.Width + thumbnailOptions.Gap;
            var thumbnailCount = verticalReferenceArray.Count;

            // Example with Width 2 and Gap 0.5: the first pass has count 1 and steps to (2.5, 0,
            // 0), and the second steps to (5.0, 0, 0).
            var direction = thumbnailCount * gap * XYZ.BasisX;
            var thumbnail = CreateThumbnailCopy(familyDocument, thumbnailElemId, direction);

            SetTagOrientationParameter(thumbnail, thumbnailCount + 1);
            SetThumbnailMaterial(thumbnail, LegendComponentExtensions.RANGE_LEGEND_TAG_ORIENTATION_MODEL_PARAMETER_NAME);

            var referencePlane = CreateHorizontalCopyReferencePlane(familyDocument, direction);
            CreateThumbnailCopiesOnPositionLinearArray(thumbnail, referencePlane, false);

            CreateHorizontalAlignmentWithBothThumbnails(familyDocument, new Reference(referencePlane), verticalReferenceArray.Last());
            verticalReferenceArray.Add(new Reference(referencePlane));
        }

        private void SetThumbnailParameters(Document familyDocument, ThumbnailOptions thumbnailOptions)
        {
            using var transaction = _transactionFactory.StartTransaction
                (familyDocument, "Defining thumbnail parameters for family design.", false);

            var familyManager = familyDocument.FamilyManager;

            // These lookups assume the family already defines all four parameters; get_Parameter
            // returns null for a missing one.
            familyManager.Set(familyManager.get_Parameter(LocalizedStrings.WidthParameterName()),
                              thumbnailOptions.Width);
            familyManager.Set(familyManager.get_Parameter(LocalizedStrings.HeightParameterName()),
                              thumbnailOptions.Height);

            // Initializes with the expected height and width.
            familyManager.Set(familyManager.get_Parameter(LocalizedStrings.HeightGapParameterName()), 
                              thumbnailOptions.Height + thumbnailOptions.Gap);
            familyManager.Set(familyManager.get_Parameter(LocalizedStrings.WidthGapParameterName()), 
                              thumbnailOptions.Width + thumbnailOptions.Gap);

            transaction.Commit();
        }

        private Element CreateThumbnailCopy(Document familyDocument, ElementId elemThumbnail, XYZ translationVector)
        {
            using var transaction = _transactionFactory.StartTransaction(familyDocument, "Create thumbnail copy.", false);

            // CopyElement returns the ids of the new elements, and only the first id is used.
            var copiedThumbnail = familyDocument
                                  .GetElement(ElementTransformUtils.CopyElement(familyDocument,
                                      elemThumbnail, translationVector)
                                  .First());

            transaction.Commit();

            return copiedThumbnail;
        }

        private void SetTagOrientationParameter(Element element, int tagOrientationValue)
        {
            var family = element.Document;

            using var transaction = _transactionFactory.StartTransaction(family, "Set tag LegendOrientationValue parameter.", false);

            // Gets the type parameter "ThumbnailN" of material type, adding it under the Materials
            // group when absent, and binds the copy's legend component parameter to it.
            var tagOrientationParameter = family.FamilyManager.get_Parameter
                (string.Format("Thumbnail{0}", tagOrientationValue)) ??
                                          family.FamilyManager.AddParameter
                (string.Format("Thumbnail{0}", tagOrientationValue),
                    GroupTypeId.Materials,
                    SpecTypeId.Reference.Material,
                    false);

            family.FamilyManager.AssociateElementParameterToFamilyParameter(
                element.LookupParameter(LegendComponentExtensions.RANGE_LEGEND_COMPONENT_ELEMENT_ID_PARAMETER),
                tagOrientationParameter);

            transaction.Commit();
        }

        /// <summary>
        /// Binds the copy's built-in material parameter to the family parameter named paramName, so
        /// that parameter's value drives the copy's material.
        /// </summary>
        private void SetThumbnailMaterial(Element elementWithMaterial, string paramName)
        {
            var family = elementWithMaterial.Document;

            using var transaction = _transactionFactory.StartTransaction(family, "Set tag LegendOrientationValue parameter.", false);

            var tagOrientationParameter = family.FamilyManager.get_Parameter(paramName);

            family.FamilyManager.AssociateElementParameterToFamilyParameter(
                elementWithMaterial.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM),
                tagOrientationParameter);

            transaction.Commit();
        }

        /// <summary>
        /// The plane passes through the offset point and runs along +X, which makes it parallel to
        /// the left-right offset line of a copy stepped along Y.
        /// </summary>
        private ReferencePlane CreateVerticalCopyReferencePlane(Document familyDocument, XYZ center)
        { 
            return CreateReferencePlane(familyDocument, center, XYZ.BasisX); 
        }

        /// <summary>
        /// Runs along -Y through the offset point, for copies stepped along X.
        /// </summary>
        private ReferencePlane CreateHorizontalCopyReferencePlane(Document familyDocument, XYZ center)
        { 
            return CreateReferencePlane(familyDocument, center, -XYZ.BasisY); 
        }

        private ReferencePlane CreateReferencePlane(Document familyDocument, XYZ center, XYZ direction)
        {
            var viewElem = GetFloorPlanView(familyDocument);

            using var transaction =
                _transactionFactory.StartTransaction(familyDocument, "Create copy referene plane.", false);

            // Bubble end at center, free end BIG_NUMBER along direction, and Z as the cut vector,
            // so the plane stands vertical in the plan view.
            var referencePlane = familyDocument.FamilyCreate.NewReferencePlane(center, center + BIG_NUMBER * direction, XYZ.BasisZ, viewElem);
            transaction.Commit();
            return referencePlane;
        }

        private void CreateThumbnailCopiesOnPositionLinearArray(
            Element thumbnail,
            ReferencePlane referencePlane,
            bool createHorizontalLinearArray)
        {
            var familyDocument = thumbnail.Document;

            // Each lookup picks the single face whose normal points along the given axis: -X for
            // the left face and +Y for the top face.
            var elementHorizontalLocationAlignmentRef = 
                GetMiddleSolidReference(thumbnail, -XYZ.BasisX);

            var elementBottomLocationAlignmentRef = GetMiddleSolidReference(thumbnail, XYZ.BasisY);

            // The fixed centre plane holds the copy on the axis it does not move along, while the
            // new plane sets its position along the step.
            var referencePlaneRef = new Reference(createHorizontalLinearArray ?
                GetCenterLeftToRightReferencePlaneElement(familyDocument) :
                GetReferencePlaneElemCenterFrontToBack(familyDocument));

            var viewElement = GetFloorPlanView(familyDocument);

            using var transaction = _transactionFactory.StartTransaction(familyDocument, "Create Thumbnail Copies on Position.", false);

            // Y-stepped copy: the +Y face follows the new plane and the -X face stays on the
            // centre plane. The else branch swaps the roles for an X-stepped copy.
            if (createHorizontalLinearArray)
            {
                familyDocument.FamilyCreate.NewAlignment(viewElement,
                                                         elementBottomLocationAlignmentRef,
                                                         new Reference(referencePlane));

                familyDocument.FamilyCreate.NewAlignment(viewElement,
                                                         elementHorizontalLocationAlignmentRef,
                                                         referencePlaneRef);
            }
            else
            {
                familyDocument.FamilyCreate.NewAlignment(viewElement,
                                                         elementHorizontalLocationAlignmentRef,
                                                         new Reference(referencePlane));

                familyDocument.FamilyCreate.NewAlignment(viewElement,
                                                         elementBottomLocationAlignmentRef,
                                                         referencePlaneRef);
            }

            transaction.Commit();
        }

        private void CreateVerticalAlignmentWithBothThumbnails(
            Document familyDocument,
            Reference newReferencePlane,
            Reference lastReferencePlane)
        {
            var secondReferenceArray = new ReferenceArray();
            secondReferenceArray.Append(newReferencePlane);
            secondReferenceArray.Append(lastReferencePlane);

            // Unbound line along Y through (BIG_NUMBER, 0, 0): it measures the Y distance between
            // the two planes and sits about 10 m to the side, away from the thumbnails.
            var secondDimensionLine = Line.CreateUnbound(BIG_NUMBER * XYZ.BasisX, XYZ.BasisY);

            CreateDimensionWithFamilyLabel(familyDocument,
                                           secondReferenceArray,
                                           secondDimensionLine,
                                           TagOrientation.Vertical);
        }

        private void CreateHorizontalAlignmentWithBothThumbnails(
            Document familyDocument,
            Reference newReferencePlane,
            Reference lastReferencePlane)
        {
            var thirdReferenceArray = new ReferenceArray();
            thirdReferenceArray.Append(newReferencePlane);
            thirdReferenceArray.Append(lastReferencePlane);

            // Unbound line along X through (0, -BIG_NUMBER, 0): it measures the X distance and
            // sits about 10 m below the thumbnails.
            var thirdDimensionLine = Line.CreateUnbound(-BIG_NUMBER * XYZ.BasisY, XYZ.BasisX);

            CreateDimensionWithFamilyLabel(familyDocument,
                                           thirdReferenceArray,
                                           thirdDimensionLine,
                                           TagOrientation.Horizontal);
        }

        private void CreateDimensionWithFamilyLabel(
            Document familyDocument,
            ReferenceArray referenceArray,
            Line dimensionLine,
            TagOrientation orientation)
        {
            using var transaction = 
                _transactionFactory.StartTransaction(familyDocument, "Create dimension and define family label.", false);

            var viewElem = GetFloorPlanView(familyDocument);

            var dimension = familyDocument.FamilyCreate.NewDimension(viewElem, dimensionLine, referenceArray);

            // Horizontal dimensions measure X steps and take WidthGap; vertical ones measure Y
            // steps and take HeightGap.
            var familyLabelParamName = orientation.Equals(TagOrientation.Horizontal) ?
                                        LocalizedStrings.WidthGapParameterName() :
                                        LocalizedStrings.HeightGapParameterName();

            // With the label set, the parameter value drives the labelled spacing between the two
            // planes.
            dimension.FamilyLabel = familyDocument.FamilyManager.get_Parameter(familyLabelParamName);

            transaction.Commit();
        }

        //These methods are just to avoid casting a lot.
        #region Queries Methods
        private ElementId GetThumbnail(Document familyDocument) 
        {
            // Returns the id of the first generic-model instance whose family name matches the
            // thumbnail family.
            return GetElementBy(familyDocument, _modelQueryFactory.CreateMaterialSymbolThumbnailElement()).Id;
        }

        private View GetFloorPlanView(Document familyDocument) 
        {
            return (View)GetElementBy(familyDocument, _modelQueryFactory.CreateFloorPlanViewsFilter());
        }

        private Element GetCenterLeftToRightReferencePlaneElement(Document familyDocument) 
        {
            return GetElementBy(familyDocument, _modelQueryFactory.CreateCenterLeftToRightReferencePlaneElementFilter());
        }

        private Element GetReferencePlaneElemCenterFrontToBack(Document familyDocument)
        {
            return GetElementBy(familyDocument, _modelQueryFactory.CreateCenterFrontToBackReferencePlaneElementFilter());
        }

        /// <summary>
        /// FirstElement returns null when nothing passes the filter, and the callers use the result
        /// directly.
        /// </summary>
        private static Element GetElementBy(Document familyDocument, ElementFilter filter)
        {
            return new FilteredElementCollector(familyDocument).WherePasses(filter).FirstElement();
        }

        private static Reference GetMiddleSolidReference(Element element, XYZ alignmentAxis)
        {
            // Expects the element's geometry to be exactly one instance whose symbol geometry
            // holds only solids; Single and Cast throw otherwise. ComputeReferences is needed so
            // the faces carry references usable in alignments.
            var solidsInSymbolGeometry = element.get_Geometry(
                                        new Autodesk.Revit.DB.Options { ComputeReferences = true })
                                    .Cast<GeometryInstance>()
                                    .Single()
                                    .GetSymbolGeometry()
                                    .Cast<Solid>();

            // A dot product above 0.9995 allows about 1.8 degrees between the face normal at its
            // centre and the axis, and Single throws if zero or several faces qualify.
            var finalFaceRef = solidsInSymbolGeometry.SelectMany(solid => solid.Faces.Cast<Face>())
                                                     .Where(face => 
                                                        face.ComputeNormal(new UV(0.5, 0.5)).DotProduct(alignmentAxis) > 0.9995)
                                                        .Select(face => face.Reference)
                                                        .Single();
            return finalFaceRef;
        }
        #endregion
    }
}
