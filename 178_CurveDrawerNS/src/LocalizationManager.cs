using CurveDrawerNS.Entities.MultilangManagerNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The interface texts of the drawer, from its text table.
/// </summary>
internal sealed class LocalizationManager : IMultiLangTranslator
{
    public string Translate2(MultiLangKey key) => MultiLangTable.GetInstance().GetTranslation(key);
}
