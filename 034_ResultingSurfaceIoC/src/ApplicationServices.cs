namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;

internal interface INamed
{
	string Name { get; }
}
internal interface IEntryBatchHandler
{
	void HandleBatch(IEnumerable<BatchEntry> entries);
}
internal interface IRefreshable2
{
	void Refresh();
}
internal interface IToolRunner
{
	void RunTool(UIApplication app);
	void RunTool();
}
internal interface IStateResettable
{
	void Reset();
	void Clear();
}
/// <summary>
/// Controls the add-in life cycle: start-up, shutdown, and enabling or disabling it.
/// </summary>
internal interface IAddinController
{
	void Shutdown();
	void Startup(UIApplication app);
	void SetEnabled(bool isEnabled);
}
internal interface IFeatureToggle
{
	void Toggle(UIApplication app);
	bool IsEnabled();
	bool IsActive();
}
internal interface IDocumentRefresher
{
	void Refresh(UIDocument uiDoc);
	void Refresh();
}
/// <summary>
/// Complete marks the work as successful; disposing without calling it leaves the outcome to the
/// implementation.
/// </summary>
internal interface ISessionScope : IDisposable
{
	void Complete();
}
/// <summary>
/// Reads and replaces preferences as a whole snapshot.
/// </summary>
internal interface IPreferenceHolder
{
	PreferenceSnapshot GetPreferences();
	void SetPreferences(PreferenceSnapshot preferences);
}
