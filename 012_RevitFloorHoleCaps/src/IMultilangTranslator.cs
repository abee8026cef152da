/*
 * Contract mapping a MultiLangKey to its translated display string.
 */
using RevitFloorHoleCaps.Entities.MultilangManagerNS;

internal interface IMultilangTranslator
{
    string Translate(MultiLangKey key);
}
