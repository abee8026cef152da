using DWGRCS.MVVM.VM;
using DWGRCS.Translation;

namespace DWGRCS; // the conversion's own texts and storage names: other parts hold global classes of the same name

/// <summary>
/// The conversion's texts, translated through its language file (a text the file lacks comes back
/// as its key), and the names of the settings it keeps in the document.
/// </summary>
internal static class Strings
{
    public static string As_in_attribute => MainViewModel.AS_ATTRIBUTE;

    public static string As_Name => Dictionary.multiLan.Translate("As_Name");

    /// <summary>
    /// The transactions of the block selection, which closing the window undoes.
    /// </summary>
    public static string advSet => "DWGImportsRules";

    public static string CADName => Dictionary.multiLan.Translate("CADName");

    public static string FamilyName => "FamilyName";

    public static string GenericMessage => Dictionary.multiLan.Translate("GenericMessage");

    public static string LevelName => "LevelName";

    public static string t2 => "Erasing blocks";

    public static string TheSameParrameterMessage => Dictionary.multiLan.Translate("TheSameParrameterMessage");

    public static string UseAttribAsInstance => "UseAttribAsInstance";

    public static string UseBlockCenterAsLocationInst => "UseBlockCenterAsLocationInst";

    public static string UseInstAsOffset => "UseInstAsOffset";

    public static string UseRotation => "UseRotation";

    public static string WithRespectToGroupMessage => Dictionary.multiLan.Translate("WithRespectToGroupMessage");

    public static string WrongGroupNameTitle => Dictionary.multiLan.Translate("WrongGroupNameTitle");
}
