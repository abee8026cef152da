/*
 * Contract for turning a MultiLangKey into display text, resolved as one shared MultilangManager.
 */
using AlignToSurface.Entities.MultilangManagerNS;

internal interface IMultiLangTranslator
{
    string Translate(MultiLangKey key);
}
