/*
 * Turns a floor boundary and its cut contours into hole profiles grown by a buffer distance.
 * Offset orients the boundary clockwise and the cuts counter-clockwise, offsets every loop about
 * the Z axis, and returns an empty list if any offset throws or yields no curves. It also returns
 * an empty list if the resolved ProfileValidator rejects the pairs of original and buffered loops.
 * Otherwise the resolved ProfileBuilderBase builds profiles from the buffered cuts, with the
 * buffered boundary last. Offset stores the document in a field that the helper methods read, so
 * they rely on it having run first.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities.Holes.Profiles;
using RevitFloorHoleCaps.IoC;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

internal sealed class HoleProfileBuilder : HoleOffsetter
{
    private Document documentField;

    public HoleProfileBuilder()
    {
    }
    
    public IList<IHoleProfile> Offset(Document document, CurveArray baseFace, 
        IList<CurveArray> cuts, double bufferRadiusFeet)
    {
        this.SetDocument(document);

        // The two windings are opposite, so a single positive distance moves the boundary and the
        // cuts in opposite directions relative to their enclosed areas.
        CurveLoop originalBaseFaceCurves = ToClockwiseLoop(baseFace);

        CurveLoop bufferedBaseFaceCurves = 
            TryOffsetLoop(originalBaseFaceCurves, bufferRadiusFeet);
        // A null result here means CreateViaOffset threw, and an empty result means it produced no
        // curves. Either case ends the whole operation with no profiles.
        if(!IsValidLoop(bufferedBaseFaceCurves))
        {
            return new List<IHoleProfile>();
        }

        IList<CurveLoop>
            originalCutsCurves = ToCounterClockwiseLoops(cuts);
        
        IList<CurveLoop>
            bufferedCutCurvesList = OffsetLoops(originalCutsCurves, bufferRadiusFeet);
        

        // One failed cut discards every profile, not just that cut's.
        if(bufferedCutCurvesList.Any(IsInvalidLoop))
        {
            return new List<IHoleProfile>();
        }

        // Both lists put the cuts first and the boundary last, so index i of the original list
        // pairs with index i of the buffered list.
        if (!this.ValidateOffsets(
                originalCutsCurves.Append(originalBaseFaceCurves).ToList(),
                bufferedCutCurvesList.Append(bufferedBaseFaceCurves).ToList(),
                bufferRadiusFeet
                ))
        {
            return new List<IHoleProfile>();
        }
        
        // The list passed here uses the same order as the validation, with the boundary as the
        // final loop.
        return this.BuildProfiles(bufferedCutCurvesList.Append(bufferedBaseFaceCurves).ToList());
    }

    private void DrawLoops(List<CurveLoop> curveLoopsDoc)
    {
        Transaction transaction = new Transaction(documentField);
        
        try
        {
            transaction.Start(TextLookup.fb(1561871798));
            foreach(CurveLoop curveLoop in curveLoopsDoc)
            {
                GeometryHelpers.CreateDirectShape(curveLoop.Cast<GeometryObject>().ToList(), documentField);
            }
            transaction.Commit();
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private bool ValidateOffsets(List<CurveLoop> original, List<CurveLoop> buffered, double bufferRadiusFeet)
    {
        // The validator is resolved from the container on every call rather than cached.
        ProfileValidator profileValidator = IoCContainer.ResolveMain<ProfileValidator>();
        return profileValidator.IsVoidCutValid(documentField, original, buffered, bufferRadiusFeet);
    }

    private void SetDocument(Document document)
    {
        this.documentField = document;
    }

    private IList<IHoleProfile> BuildProfiles(List<CurveLoop> curveLoops)
    {
        ProfileBuilderBase profileBuilder = IoCContainer.ResolveMain<ProfileBuilderBase>();
        return profileBuilder.CreateProfiles(documentField, curveLoops);
    }

    private bool CheckOverlaps(List<CurveLoop> curveLoops)
    {
        IOverlapChecker overlapChecker = IoCContainer.ResolveMain<IOverlapChecker>();
        return overlapChecker.HasNoOverlaps(documentField, curveLoops);
    }

    private IList<CurveLoop> OffsetLoops(IList<CurveLoop> cutsCurves, double bufferRadiusFeet)
    {
        return cutsCurves
            .Select(curveLoop =>
            {
                return TryOffsetLoop(curveLoop, bufferRadiusFeet);
            })
            .ToList();
    }

    private IList<CurveLoop> ToCounterClockwiseLoops(IList<CurveArray> cutArrays)
    {
        return cutArrays
            .Select(ToCounterClockwiseLoop).ToList();
    }

    private CurveLoop ToCounterClockwiseLoop(CurveArray curveArray)
    {
        return CurveLoop.Create(GeometryHelpers.ToCounterClockwise(GeometryHelpers.ToCurveLoop(curveArray).ToList()));
    }

    private bool IsValidLoop(CurveLoop curveLoop)
    {
        // The null check comes first, so a failed offset is reported as invalid instead of
        // throwing.
        return curveLoop != null && curveLoop.Any();
    }
    
    private CurveLoop TryOffsetLoop(CurveLoop curveLoop, double offsetDistance)
    {
        try
        {
            // XYZ.BasisZ is the offset normal, so the loops are treated as lying in horizontal
            // planes.
            return CurveLoop.CreateViaOffset(curveLoop, offsetDistance, XYZ.BasisZ);
        }
        catch
        {
            // Any exception from the offset is swallowed and turned into null, which the callers
            // check through IsValidLoop.
            return null;
        }
    }
    
    private CurveLoop ToClockwiseLoop(CurveArray cutContours)
    {
        return CurveLoop.Create(GeometryHelpers.ToClockwise(GeometryHelpers.ToCurveLoop(cutContours).ToList()));
    }

    /// <summary>
    /// Unlike TryOffsetLoop, this method lets exceptions from CreateViaOffset reach the caller.
    /// </summary>
    public CurveLoop OffsetLoop(CurveLoop curveLoop, double offsetDistance)
    {
        return CurveLoop.CreateViaOffset(curveLoop, offsetDistance, XYZ.BasisZ);
    }

    private bool IsInvalidLoop(CurveLoop curveLoop)
    {
        return !this.IsValidLoop(curveLoop);
    }
}
