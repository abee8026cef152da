/*
 * Exposes one command that asks for points to be added from a list: it records that follow-up
 * action in the shared current state and then sends an Esc key press, with both services taken
 * from the main IoC container.
 */
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddPoints.Down;

internal class AddPointsDownViewModel
{
    private readonly IPressKey _pressKey;
    private readonly ICurrentState _currentState;

    /// <summary>
    /// Each read of this property builds a new command object that wraps StartImportList.
    /// </summary>
    public RelayCommand StartImportListCommand => new(StartImportList);

    public AddPointsDownViewModel()
    {
        _pressKey = IoCContainer.ResolveMain<IPressKey>();
        _currentState = IoCContainer.ResolveMain<ICurrentState>();
    }

    private void StartImportList(object obj)
    {
        // The post action is stored before Esc is sent, so it is already in place when the key
        // press is handled.
        _currentState.PostAction = PostAction.StartAddingPointsByList;
        _pressKey.Esc();
    }
}
