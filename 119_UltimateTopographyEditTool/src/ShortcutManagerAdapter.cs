using Autodesk.Revit.UI;
using ShortcutManager.ShortcutOrganiserNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ShortcutManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <inheritdoc />
internal sealed class ShortcutManagerAdapter : IShortcutManager {
    public void SendEditSketch() {
        ShortcutOrganiser.SendEditSketchShortCut();
    }

    public void SendCreateNewToposolid() {
        ShortcutOrganiser.SendCreateToposolidShortCut();
    }

    public void Init() {
        try {
            // Passes a default UIControlledApplication, and any exception from Init is swallowed,
            // so shortcuts may stay unset without any sign.
            ShortcutOrganiser.Init(default(UIControlledApplication));
        } catch {
            // ignored
        }
    }
}
