/*
 * Converts an alignment's split horizontal and vertical curves into JSON curve lists and stores
 * them in the alignment's root JSON object. The serialized JSON is then passed to AlignmentFactory
 * to build a new Revit alignment element. A new root JSON is made for new instances or when none
 * exists; otherwise only its two curve lists are replaced, so its other fields are kept. After a
 * successful build, the old instance and its DirectShapeType are deleted. The new DirectShapeType
 * takes the old type's name, or AlignmentSetup.PendingMessage when no name was captured.
 */
using JSONFeatures = InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures; // 101's JSON alignment classes
using AlignmentCreator.Common.AlignmentCreation;
using JetBrains.Annotations;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;

internal static class AlignmentElementBuilder
{
    /// <summary>
    /// Returns the factory's element object, or null when there are no split trajectory curves or
    /// creation throws. It also changes alignment.RootJson as it runs.
    /// </summary>
    [CanBeNull]
    public static object CreateAlignmentElement([NotNull] Document doc, [NotNull] EnvAlignment alignment)
    {
        object result = null;

        // Curves count as split only when Structure is non-null and TrajectoryCurves has at least
        // one item. VerticalCurves is not checked here.
        var horizontalCurvesAreSplitted = (alignment.Structure != null) &&
                                          CollectionUtilities.AnyItems<TrajectoryCurve>(alignment.Structure.TrajectoryCurves);
        if (!horizontalCurvesAreSplitted)
        {
            return null;
        }
        else
        {
            #region make JSON's

            //horizontal
            var jsonHorizontalCurves = new List<JSONFeatures.JSONClasses.JSONCurve>();
            foreach (var curve in alignment.Structure.TrajectoryCurves)
            {
                // Lines and arcs each become one JSON curve. A HermiteSpline adds its pre-built
                // MultiJSONCurve pieces instead, and any other curve type adds nothing.
                if (curve.Curve is Line horizontalLine)
                {
                    jsonHorizontalCurves.Add(new JSONFeatures.JSONClasses.JSONLine(horizontalLine));
                    continue;
                }

                if (curve.Curve is Arc horizontalArc)
                {
                    jsonHorizontalCurves.Add(new JSONFeatures.JSONClasses.JSONCircle(horizontalArc));
                    continue;
                }

                if (curve.Curve is HermiteSpline)
                    jsonHorizontalCurves.AddRange(curve.MultiJSONCurve.JSONCurves);
            }

            //vertical
            var jsonVerticalCurves = new List<JSONFeatures.JSONClasses.JSONCurve>();
            foreach (var curve in alignment.Structure.VerticalCurves)
            {
                if (curve.Curve is Line verticalLine)
                {
                    // The vertical line is rebuilt with its start point's Z raised by 0.1 before
                    // conversion, while the end point is kept as is.
                    jsonVerticalCurves.Add(new JSONFeatures.JSONClasses.JSONLine(Line.CreateBound(
                        new XYZ(verticalLine.GetEndPoint(0).X, verticalLine.GetEndPoint(0).Y,
                            verticalLine.GetEndPoint(0).Z + 0.1), verticalLine.GetEndPoint(1))));
                    continue;
                }

                if (curve.Curve is Arc verticalArc)
                {
                    jsonVerticalCurves.Add(new JSONFeatures.JSONClasses.JSONCircle(verticalArc));
                    continue;
                }

                if (curve.Curve is HermiteSpline)
                    jsonVerticalCurves.AddRange(curve.MultiJSONCurve.JSONCurves);
            }

            //make root
            if (alignment.IsNewInstance || alignment.RootJson is null)
                alignment.RootJson = new JSONFeatures.JSONClasses.RootJson(jsonHorizontalCurves, jsonVerticalCurves);
            else
            {
                // Only the curve lists are swapped on an existing root, so the name and other
                // settings already on it stay.
                alignment.RootJson.CoreComponent.curveGeometry.horizontalGeometry.curves = jsonHorizontalCurves;
                alignment.RootJson.CoreComponent.curveGeometry.profileGeometry.curves = jsonVerticalCurves;
            }

            //set name of reset alignment.
            if (alignment.Instance?.Element()?.IsValidObject ?? false)
            {
                // Errors while reading the parameter are swallowed. An empty or whitespace name
                // leaves the root's current name unchanged.
                try
                {
                    var name = alignment?.Instance?.Element()?.get_Parameter(BuiltInParameter.ALIGNMENT_NAME)?
                            .AsString();
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        alignment.RootJson.CoreComponent.name = name;
                    }
                }
                catch { }
            }
            else
                alignment.RootJson.CoreComponent.name = AlignmentSetup.PendingMessage;

            // The steps run in this order before serialization: spirals are tessellated, the
            // general transform is stored, then the geometry is moved by the inverse of the active
            // project location's total transform.
            alignment.RootJson?.TessellateSpiralsToLines();
            alignment.RootJson?.SetGeneralTransform(doc.ActiveProjectLocation.GetTotalTransform());
            alignment.RootJson?.Transform(doc.ActiveProjectLocation.GetTotalTransform().Inverse);

            var json = alignment.RootJson?.GetJSON();

            #endregion

            #region Recreate DirectShape and Recreate Alignment

            result = null;
            try
            {
                // Any exception leaves result null. The delete and rename steps below are then
                // skipped, and the method returns null.
                result = AlignmentFactory.CreateAlignment(doc, json);
            }
            catch (Exception)
            {
                // ignored
            }

            #endregion

            #region Rename existing DirectShape and Alignment

            // Stays empty unless the old type's name is read successfully below.
            var protoName = string.Empty;
            if (result != null)
            {
                #region Delete accompanying DirectShape and Alignment

                if (alignment.Instance?.Element()?.IsValidObject ?? false)
                {
                    try
                    {
                        // The old type name is captured before anything is deleted so the new type
                        // can take it over. The instance is deleted before its type. If a step
                        // throws, the steps after it are skipped, but a name already read is kept.
                        var directShape = doc.GetElement(alignment.Instance.Element().GetTypeId()) as DirectShapeType;

                        protoName = directShape.Name;
                        doc.Delete(new List<ElementId>() { alignment.Instance?.Element().Id });
                        doc.Delete(new List<ElementId>() { directShape.Id });
                    }
                    catch
                    {

                    }

                }

                #endregion

                #region Rename generated DirectShape and Alignment

                if (result.Element()?.IsValidObject ?? false)
                {
                    if (!string.IsNullOrWhiteSpace(protoName))
                    {
                        // If setting the old name throws, the new type gets PendingMessage
                        // instead.
                        try
                        {
                            var directShape = doc.GetElement(result.Element().GetTypeId()) as DirectShapeType;
                            directShape.Name = protoName;
                        }
                        catch (Exception)
                        {
                            var directShape = doc.GetElement(result.Element().GetTypeId()) as DirectShapeType;
                            directShape.Name = AlignmentSetup.PendingMessage;
                        }
                    }
                    else
                    {
                        // With no captured old name, the new type is named PendingMessage.
                        var directShape = doc.GetElement(result.Element().GetTypeId()) as DirectShapeType;
                        directShape.Name = AlignmentSetup.PendingMessage;
                    }
                }

                #endregion
            }

            #endregion


        }

        // The factory result is returned even when the deletion or renaming steps failed.
        return result;
    }
}
