using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Formats and parses values in the current document's units; Convert(Document) must be called
/// first.
/// </summary>
internal sealed class UnitFormatterService : IUnitFormatter
{
	private Document document;

	public string Convert( double value ,
						   InternalUnitType unitType )
	{
		return new clOldConnector( document ).Format( document.GetUnits() ,
													  unitType ,
													  value );
	}

	public bool Convert( string text ,
						 InternalUnitType unitType ,
						 out double value )
	{
		// Value is 0 whenever parsing fails.
		value = 0d;

		return new clOldConnector( document ).TryParse( text ,
														document.GetUnits() ,
														unitType ,
														ref value );
	}

	public void Convert( Document document )
	{
		this.document = document;
	}
}
