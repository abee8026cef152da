namespace WizardPickObjects.MultiPickObject
{
    /// <summary>
    /// The session's next step.
    /// </summary>
    public enum PostAction
    {
        PickObjectSelection,
        RectangleSelection,
        Exit
    }
}
