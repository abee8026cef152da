/*
 * Posts one failure message to a Revit document's failure handling, using a GUID that each
 * instance resolves once when it is constructed.
 */
#region Imports

using System;
using Autodesk.Revit.DB;

#endregion

internal sealed class FailureReporter : FailureReporterBase {

	#region Constructors.

	public FailureReporter() {
	}

	#endregion

	#region Methods.

	public void PostFailureMessage(Document document) {
		FailureMessage message = new FailureMessage(new FailureDefinitionId(failureId));
		document.PostFailure(message);
	}

	#endregion

	#region Variables.

	private Guid failureId = new Guid(StringResolver.Resolve(-531107216));

	#endregion
}
