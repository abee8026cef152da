namespace ExportLandXmlIoC.Common {
	/// <summary>
	/// Actions the current state records; the window close logic checks Export and Cancel.
	/// </summary>
	public enum Action {
		User,
		Export,
		Cancel,
		ChangeSelectionType
	}
}
