/*
 * Reports the length unit, its symbol and its accuracy for a Revit Units object, sending each
 * query to one of two static back ends chosen by the Revit version number. ConnectorD picks a
 * provider once, at construction, and every later call goes through that provider.
 * LegacyUnitProvider forwards to FunctionD21 and CurrentUnitProvider to FunctionD22.
 * UnitConversionHelper offers one-shot static calls that build a fresh ConnectorD from a document
 * each time.
 */
using System;
using ConnectorDNS;
using EnumsD;

/// <summary>
/// Shared contract that lets ConnectorD switch back ends without branching on each call.
/// </summary>
internal interface IUnitProvider
{
    CurrentLengthUnit GetCurrentUnitForLength(Autodesk.Revit.DB.Units param0);

    CurrentUnitSymbol GetCurrentUnitSymbolForLength(Autodesk.Revit.DB.Units param0);

    double GetCurrentUnitAccuracy(Autodesk.Revit.DB.Units param0);
}

internal sealed class LegacyUnitProvider : IUnitProvider
{
    /// <summary>
    /// Members are implemented explicitly, so they are reachable only through an IUnitProvider
    /// reference, as ConnectorD holds it.
    /// </summary>
    CurrentLengthUnit IUnitProvider.GetCurrentUnitForLength(Autodesk.Revit.DB.Units param0)
    {
        return FunctionD21.GetCurrentUnitForLength(param0);
    }

    CurrentUnitSymbol IUnitProvider.GetCurrentUnitSymbolForLength(Autodesk.Revit.DB.Units param0)
    {
        return FunctionD21.GetCurrentUnitSymbolForLength(param0);
    }

    double IUnitProvider.GetCurrentUnitAccuracy(Autodesk.Revit.DB.Units param0)
    {
        return FunctionD21.GetCurrentUnitAccuracy(param0);
    }
}

internal sealed class CurrentUnitProvider : IUnitProvider
{
	public CurrentUnitProvider()
	{

	}

    public CurrentLengthUnit GetCurrentUnitForLength(Autodesk.Revit.DB.Units param0)
    {
        return FunctionD22.GetCurrentUnitForLength(param0);
    }

    public CurrentUnitSymbol GetCurrentUnitSymbolForLength(Autodesk.Revit.DB.Units param0)
    {
        return FunctionD22.GetCurrentUnitSymbolForLength(param0);
    }

    public double GetCurrentUnitAccuracy(Autodesk.Revit.DB.Units param0)
    {
        return FunctionD22.GetCurrentUnitAccuracy(param0);
    }
}

internal static class UnitConversionHelper
{
    public static CurrentLengthUnit GetLengthUnit(Autodesk.Revit.DB.Document param0, Autodesk.Revit.DB.Units param1)
    {
        // Building a new connector here means the document's version is read and parsed again on
        // every helper call.
        ConnectorD connectorDNS = new ConnectorD(param0);
        return connectorDNS.GetCurrentUnitForLength(param1);
    }

    public static CurrentUnitSymbol GetLengthUnitSymbol(Autodesk.Revit.DB.Document param0, Autodesk.Revit.DB.Units param1)
    {
        ConnectorD connectorDNS = new ConnectorD(param0);
        return connectorDNS.GetCurrentUnitSymbolForLength(param1);
    }

    public static double GetLengthAccuracy(Autodesk.Revit.DB.Document param0, Autodesk.Revit.DB.Units param1)
    {
        ConnectorD connectorDNS = new ConnectorD(param0);
        return connectorDNS.GetCurrentUnitAccuracy(param1);
    }
}

namespace ConnectorDNS
{
    public class ConnectorD
    {
        private IUnitProvider unitProvider;

        public ConnectorD(int revitVersion)
        {
            // The cutoff is inclusive: 2021 selects the legacy back end, while 2022 and later
            // select the current one.
            if (revitVersion <= 2021)
            {
                this.unitProvider = new LegacyUnitProvider();
                return;
            }
            this.unitProvider = new CurrentUnitProvider();
        }

        /// <summary>
        /// Convert.ToInt32 throws FormatException on a non-numeric version string, and turns a null
        /// string into 0, which selects the legacy provider.
        /// </summary>
        public ConnectorD(Autodesk.Revit.DB.Document doc) : this(Convert.ToInt32(doc.Application.VersionNumber))
        {
        }

        public CurrentLengthUnit GetCurrentUnitForLength(Autodesk.Revit.DB.Units units)
        {
            return this.unitProvider.GetCurrentUnitForLength(units);
        }

        public CurrentUnitSymbol GetCurrentUnitSymbolForLength(Autodesk.Revit.DB.Units units)
        {
            return this.unitProvider.GetCurrentUnitSymbolForLength(units);
        }

        public double GetCurrentUnitAccuracy(Autodesk.Revit.DB.Units units)
        {
            return this.unitProvider.GetCurrentUnitAccuracy(units);
        }
    }
}
