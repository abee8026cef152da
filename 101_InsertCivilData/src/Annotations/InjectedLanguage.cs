/*
 * Languages that a string can be marked as containing.
 */
namespace InsertCivilData.Annotations
{
    public enum InjectedLanguage
    {
        CSS,
        HTML,
        JAVASCRIPT,
        JSON,
        XML
    }
}
