/*
 * Moves the given model curves to the elevation the ribbon asks for, within one transaction: each
 * curve is placed on a new horizontal sketch plane at that height, gets the graphic override from
 * the options service and is logged in the shared change log. After the commit the ribbon's
 * elevation is advanced.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ML.Entities.Ribbon;
using ML.Services;

namespace ML.Entities.Elevations;

public class RevitIsogypsumElevationControl : IIsogypsumElevationControl
{
    private readonly ISetElevationsOptions _setElevationsOptions;
    private readonly IModelLinesRibbon _modelLinesRibbon;
    private readonly ITransactionFactory _transactionFactory;

    public RevitIsogypsumElevationControl(ISetElevationsOptions setElevationsOptions,
        IModelLinesRibbon modelLinesRibbon, ITransactionFactory transactionFactory)
    {
        _setElevationsOptions = setElevationsOptions;
        _modelLinesRibbon = modelLinesRibbon;
        _transactionFactory = transactionFactory;
    }

    public void SetElevations(View activeView, IEnumerable<ModelCurve> isogypsums)
    {
        var doc = activeView.Document;

        // The using declaration disposes the transaction at the end of the method; the braces only
        // group the steps.
        using var transaction = _transactionFactory.StartTransaction(doc, ao.ij(v.hh(-206039828)), false);
        {
            var overrideGraphicSettings = _setElevationsOptions.GetOffsetElevationModelCurveColor(doc);
            foreach (var isogypsum in isogypsums)
            {
                SetIsogypsumNewCoordinates(isogypsum);
                activeView.SetElementOverrides(isogypsum.Id, overrideGraphicSettings);

                MLAppFunc.ChangeLog.Add(new _ChangeLog
                {
                   docHash = doc.GetHashCode(), id = isogypsum.Id, view = activeView, el = isogypsum
                });
            }

            transaction.Commit();
        }

        // Runs once per call, after the loop, so all curves in one call read the ribbon before it
        // advances.
        _modelLinesRibbon.IncrementElevation(doc);
    }

    private void SetIsogypsumNewCoordinates(ModelCurve isogypsum)
    {
        var doc = isogypsum.Document;
        var desiredElevation = _modelLinesRibbon.GetDesiredElevationNew(doc);

        var oldPlane = isogypsum.SketchPlane.GetPlane();
        // Only Z changes: an old Z of 3.0 and a desired 5.0 give offset (0,0,2) and a plane
        // through (0,0,5) with normal Z, whatever the old plane's tilt or XY origin.
        var offset = (desiredElevation - oldPlane.Origin.Z) * XYZ.BasisZ;

        var middle = new XYZ(0, 0, oldPlane.Origin.Z);
        var newPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, middle + offset);

        isogypsum.SketchPlane = SketchPlane.Create(doc, newPlane);
    }
}
