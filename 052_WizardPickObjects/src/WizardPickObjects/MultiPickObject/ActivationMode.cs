namespace WizardPickObjects.MultiPickObject
{
    /// <summary>
    /// What the session waits for at the moment.
    /// </summary>
    public enum ActivationMode
    {
        CloseWizard,
        SelectObject,
        RectangleSelection
    }
}
