namespace WizardPickObjects.MultiPickObject
{
    /// <summary>
    /// The modifier keys held at a pick: a simple pick replaces the picked set, Ctrl adds to it,
    /// Shift removes from it, and both toggle.
    /// </summary>
    public enum PickMode
    {
        Simple,
        Ctrl,
        Shift,
        ShiftCtrl
    }
}
