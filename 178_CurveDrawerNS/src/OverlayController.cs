namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Shows and hides the guide picture of a tool (SavedPathRegistry).
/// </summary>
internal interface OverlayController
{
    void Show();

    void Hide();
}
