/*
 * Registers and posts a Revit warning that flags overlapping railings. Initialise registers the
 * warning definition under the fixed Guid, and Post later raises it on a document with the given
 * elements highlighted, so Initialise has to run first.
 */
using Autodesk.Revit.DB;

using System;
using System.Collections.Generic;
using System.Linq;

namespace PasteRailing.Messages;
public class OverlayRailingsMessage {
	public OverlayRailingsMessage() {

	}

	public static Guid Guid {
		get {
			return new Guid("6B26A956-F372-40F4-A316-797D4E8AD415");
		}
	}

	public static void Initialise() {
		FailureDefinitionId failureDefId = new FailureDefinitionId(Guid);
		FailureDefinition.CreateFailureDefinition(failureDefId, FailureSeverity.Warning, TranslationLoader.Translate("fdRailingsAreOverlappingText"));
	}


	/// <summary>
	/// Duplicate ids are removed before highlighting. If posting fails, one retry is made with a
	/// freshly generated definition id, and any exception from that retry is ignored.
	/// </summary>
	public static void Post(Document doc, IList<ElementId> elemIdsForHighlite) {
		try {
			List<ElementId> idsDistinct = elemIdsForHighlite.Distinct().ToList();

			FailureMessage msg = new FailureMessage(new FailureDefinitionId(Guid));
			msg.SetFailingElements(idsDistinct);
			doc.PostFailure(msg);
		} catch(Exception ex) {
			try {
				Guid guid = Guid.NewGuid();
				List<ElementId> idsDistinct = elemIdsForHighlite.Distinct().ToList();

				FailureDefinitionId fDef = new FailureDefinitionId(guid);
				FailureMessage msg = new FailureMessage(fDef);
				msg.SetFailingElements(idsDistinct);
				doc.PostFailure(msg);
			} catch {
			}
		}
	}


}
