namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// Adds transaction handling and a list of failing elements on top of Revit's failures
/// preprocessor, so a caller can report what failed after commit.
/// </summary>
internal interface IFailureHandler : IFailuresPreprocessor
{
	void HandleTransaction(Transaction trans);
	IList<ElementId> GetFailingElements();
}
