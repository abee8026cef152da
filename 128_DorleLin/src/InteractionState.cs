/*
 * Static shared state that records what caused a simulated Esc press and which colour key it
 * concerns. It also has a helper that resolves an element inside a linked model.
 */
using Autodesk.Revit.DB;
using DorleLin.Common;

static class InteractionState
{
    private static EscSender escSender;
    private static ColorKey lastColorKey;
    private static ColorKey colorKey;

    public static string pendingText;

    public static EscSender GetEscSender()
    {
        return escSender;
    }

    public static void SetEscSender(EscSender value)
    {
        escSender = value;
    }

    public static ColorKey GetLastColorKey()
    {
        return lastColorKey;
    }

    public static void SetLastColorKey(ColorKey value)
    {
        lastColorKey = value;
    }

    public static ColorKey GetColorKey()
    {
        return colorKey;
    }

    public static void SetColorKey(ColorKey value)
    {
        colorKey = value;
    }

    /// <summary>
    /// Requires element to be a RevitLinkInstance, because the as-cast gives null otherwise and the
    /// GetLinkDocument call then throws. An unloaded link has a null link document, so the result
    /// is null.
    /// </summary>
    public static Element GetElementFromLink(Reference reference, Element element)
    {
        return (element as RevitLinkInstance).GetLinkDocument()?.GetElement(reference.LinkedElementId);
    }
}
