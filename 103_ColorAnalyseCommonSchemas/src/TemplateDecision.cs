/// <summary>
/// The user's stored answer to using a view template: not asked yet, yes, or no.
/// </summary>
internal enum TemplateDecision
{
    NotInit,
    True,
    False
}
