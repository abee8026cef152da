namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names
internal sealed class KeyInterceptionController : IToolController
{
    private KeyInterception.KeyInterception keyInterception;

    /// <summary>
    /// Only fetches the instance; interception state is changed by End and Cancel.
    /// </summary>
    public void Begin()
    {
        keyInterception = KeyInterception.KeyInterception.GetInstance();
    }

    /// <summary>
    /// End enables and Cancel disables; both do nothing if Begin never ran.
    /// </summary>
    public void End()
    {
        keyInterception?.Enable();
    }

    public void Cancel()
    {
        keyInterception?.Disable();
    }
}
