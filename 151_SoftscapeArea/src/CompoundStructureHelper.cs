/*
 * Computes an elevation offset for a floor or toposolid from its type's compound structure layers
 * and writes it to the host's height offset parameter. It also checks whether one length matches
 * another after the second is rounded to the document's length display accuracy. ApplyLayerWidth
 * reads the type, sums layer widths according to the group alignment, then sets the parameter;
 * MatchesRoundedUnits works on its own.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using Autodesk.Revit.DB;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType; // the groups' alignment, which 089 holds

internal static class CompoundStructureHelper
{
    /// <summary>
    /// Update Offset by group logic name
    /// </summary>
    /// <param name="host"></param>
    internal static void ApplyLayerWidth(HostObject host, GroupNameLogicType groupName)
    {
        // The layers live on the type, not the instance; a host whose type is not a
        // HostObjAttributes is left unchanged.
        var hostType = host.Document.GetElement(host.GetTypeId()) as HostObjAttributes;
        if (hostType == null)
        {
            return;
        }

        var compoundstructure = hostType.GetCompoundStructure();
        if (compoundstructure == null)
        {
            return;
        }

        // Stays INVALID for hosts that are neither Floor nor Toposolid, so for those hosts the
        // offset is still computed but never written.
        var bip = BuiltInParameter.INVALID;
        if (host is Floor)
        {
            bip = BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM;
        }
        if (host is Toposolid)
        {
            bip = BuiltInParameter.TOPOSOLID_HEIGHT_OFFSET_PARAM;
        }

        var offset = 0.0;
        var layers = compoundstructure.GetLayers();

        // Offset is a distance down from the top of the structure, in internal units. Example with
        // layers 0.05, 0.3 (the only core layer) and 0.02: FinishTop gives 0, CoreTop 0.05,
        // CoreBot 0.35 and FinishBot 0.37. An alignment not listed here leaves 0.
        switch (groupName)
        {
            case GroupNameLogicType.FinishTop:
                offset = 0.0;
                break;
            case GroupNameLogicType.FinishBot:
                offset = compoundstructure.GetWidth();
                break;
            case GroupNameLogicType.CoreTop:
                var firstcoreidx = compoundstructure.GetFirstCoreLayerIndex();
                for (var i = 0; i < firstcoreidx; i++)
                {
                    offset += compoundstructure.GetLayerWidth(i);
                }
                break;
            case GroupNameLogicType.CoreBot:
                var lastcoreindex = compoundstructure.GetLastCoreLayerIndex();
                // The bound is inclusive, so the last core layer's own width counts; the CoreTop
                // loop stops before the first core layer instead.
                for (var i = 0; i <= lastcoreindex; i++)
                {
                    offset += compoundstructure.GetLayerWidth(i);
                }
                break;
        }

        if (bip != BuiltInParameter.INVALID)
        {
            var prop = host.get_Parameter(bip);
            if (prop != null)
            {
                // Revit accepts a parameter change only inside an open transaction, which the
                // caller has to provide.
                prop.Set(offset);
            }
        }
    }

    /// <summary>
    /// Check double equaly with checking digit after ponit
    /// </summary>
    /// <param name="valueAPI"></param>
    /// <param name="valueUI"></param>
    /// <param name="doc"></param>
    /// <returns></returns>
    internal static bool MatchesRoundedUnits(double valueAPI, double valueUI, Document doc)
    {
        if (doc == null)
        {
            return false;
        }

        var conv = new clOldConnector(doc);
        try
        {
            // Only valueUI goes through conv.ConvertFromInternalUnits, the rounding and
            // conv.ConvertToInternalUnits; valueAPI is compared as given.
            var digit = conv.ConvertFromInternalUnits(doc, valueUI);
            var units = doc.GetUnits();
            double accuracy = 1;
            accuracy = units.GetFormatOptions(SpecTypeId.Length).Accuracy;
            var round_digit = digit;
            // Rounds to the nearest multiple of the accuracy: with accuracy 0.01, 1.234 becomes
            // round(123.4) × 0.01 = 1.23. An accuracy of zero or less leaves the value unrounded.
            if (accuracy > 0)
            {
                round_digit = System.Math.Round(digit / accuracy) * accuracy;
            }

            var valConv = conv.ConvertToInternalUnits(doc, round_digit);

            // The 1e-6 tolerance in internal units absorbs floating-point error from the
            // conversion round trip.
            return System.Math.Abs(valConv - valueAPI) < 1e-6;
        }
        catch (Exception ex)
        {
            // Any failure during conversion or while reading the units counts as no match instead
            // of propagating.
            return false;
        }
    }
}
