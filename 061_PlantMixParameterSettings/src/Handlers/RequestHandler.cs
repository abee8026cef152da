/*
 * Runs the pending request inside Revit's API context when its external event fires, sending each
 * request id to a Modes call. Main and MainContinue both open the main form and differ only in the
 * flag they pass. Any exception is shown in a localized error box, after which all application
 * settings are reset.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using PlantMixParameterSettings.MainBL;

namespace PlantMixParameterSettings.Handlers
{
	public class RequestHandler : IExternalEventHandler
	{
		readonly Request _request = new Request();

		public Request Request => _request;

		public string GetName()
		{
			return "Planting Mix Parameters Settings 2024";
		}
		public void Execute(UIApplication uiapp)
		{
			// This method is called from the external event, so it is in Revit Context
			try
			{
				RequestId requestId;
				// Take clears the slot, so a second raise with no new Make finds None and does
				// nothing.
				requestId = _request.Take();
				switch (requestId)
				{
					case RequestId.None:
						{
							// no request to process
							break;
						}
					case RequestId.Main:
						{
							Modes.MainFormMode(uiapp, false);
							break;
						}
					case RequestId.CreateFamily:
						{
							Modes.CreateAndEditFamily(uiapp);
							break;
						}
					case RequestId.MainContinue:
						{
							Modes.MainFormMode(uiapp, true);
							break;
						}
				}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(Localizer.GetLocalizedText("1151") + System.Environment.NewLine + System.Environment.NewLine + Localizer.GetLocalizedText("1152") + System.Environment.NewLine + ex.ToString(), Localizer.GetLocalizedText("1180"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Resetting after the error makes the next run start again from Main.
				ApplicationSettings.ResetAllSettings();
			}
		}
	}
}
