/*
 * Static catalogue of interface strings, each looked up by key through one shared MultiLan
 * instance built from DWGConvertor.lang under a relative Lang folder. Every property calls
 * Translate when it is read, so nothing is cached in this class and a value reflects the loaded
 * table at the moment of the read. Most properties pass a key equal to their own name, spelling
 * and case included. The two lbAdjust properties are exceptions and pass keys without the trailing
 * 'text'.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace DWGRCS.Translation
{
  public static class Dictionary
  {
    /// <summary>
    /// multiLan below writes this folder as a literal instead of using the constant, so editing
    /// LANG_PATH alone does not change where the language file is read.
    /// </summary>
    public const string LANG_PATH = @"..\Lang";

    /// <summary>
    /// Built by the static initializer on the first access to any member of Dictionary. If the
    /// MultiLan constructor throws, the type fails to initialize, and every later property read
    /// throws too.
    /// </summary>
    public static MultiLan.MultiLan multiLan = new MultiLan.MultiLan(System.IO.Path.Combine(@"..\Lang", "DWGConvertor.lang"));




    //AdjustBlocks Dikcionary

    public static string btnAdjustDupText => Dictionary.multiLan.Translate("btnAdjustDupText");

    /// <summary>
    /// Each property is expression-bodied with no backing field, so every read calls Translate
    /// again. Reading one in a loop or in a binding that refreshes often repeats the lookup each
    /// time.
    /// </summary>
    public static string btnAdjusttext => Dictionary.multiLan.Translate("btnAdjusttext");

    public static string btnApplyListText => Dictionary.multiLan.Translate("btnApplyListText");

    public static string btnApplyText => Dictionary.multiLan.Translate("btnApplyText");

    public static string btnCancelText => Dictionary.multiLan.Translate("btnCancelText");

    public static string btnResetText => Dictionary.multiLan.Translate("btnResetText");

    public static string captionAdjustList => Dictionary.multiLan.Translate("captionAdjustList");

    public static string captionAdjustType => Dictionary.multiLan.Translate("captionAdjustType");

    public static string captionGetBlocks => Dictionary.multiLan.Translate("captionGetBlocks");

    public static string gbBlockAttributesText => Dictionary.multiLan.Translate("gbBlockAttributesText");

    public static string gbBlockSelectionText => Dictionary.multiLan.Translate("gbBlockSelectionText");

    /// <summary>
    /// Separate key from gbBlockSelectionText, differing only by the plural 's'; each is looked up
    /// on its own, so the two entries stay independent.
    /// </summary>
    public static string gbBlocksSelectionText => Dictionary.multiLan.Translate("gbBlocksSelectionText");

    public static string gbFamilyPlacedText => Dictionary.multiLan.Translate("gbFamilyPlacedText");

    public static string gbPlacementSettingsText => Dictionary.multiLan.Translate("gbPlacementSettingsText");

    public static string lbAdvancedSelectionText => Dictionary.multiLan.Translate("lbAdvancedSelectionText");

    public static string lbClearText => Dictionary.multiLan.Translate("lbClearText");

    public static string lbDuplicateCADtext => Dictionary.multiLan.Translate("lbDuplicateCADtext");

    public static string lbLocateText => Dictionary.multiLan.Translate("lbLocateText");

    public static string lbPickOnScreenText => Dictionary.multiLan.Translate("lbPickOnScreenText");

    public static string lbPlacementLevelText => Dictionary.multiLan.Translate("lbPlacementLevelText");

    public static string lbPleaseSelectBlocksText => Dictionary.multiLan.Translate("lbPleaseSelectBlocksText");

    public static string lbRotateText => Dictionary.multiLan.Translate("lbRotateText");

    public static string lbSameNameText => Dictionary.multiLan.Translate("lbSameNameText");

    public static string lbShowPreselected => Dictionary.multiLan.Translate("lbShowPreselected");

    public static string lbTypeSettingsText => Dictionary.multiLan.Translate("lbTypeSettingsText");

    public static string lbUseBlockNameText => Dictionary.multiLan.Translate("lbUseBlockNameText");

    public static string lbUseBlockZText => Dictionary.multiLan.Translate("lbUseBlockZText");

    public static string SelectFamilyInstanceText => Dictionary.multiLan.Translate("SelectFamilyInstanceText");

    public static string tdCaptionMessage => Dictionary.multiLan.Translate("tdCaptionMessage");

    public static string tdNODWGSelectedText => Dictionary.multiLan.Translate("tdNODWGSelectedText");

    public static string tdNoLevelsInProjectText => Dictionary.multiLan.Translate("tdNoLevelsInProjectText");

    public static string transactGrClearDataText => Dictionary.multiLan.Translate("transactGrClearDataText");

    public static string transactGrGetBlocksText => Dictionary.multiLan.Translate("transactGrGetBlocksText");

    public static string transactGrSelectBlocksText => Dictionary.multiLan.Translate("transactGrSelectBlocksText");

    public static string txtAddBlocksText => Dictionary.multiLan.Translate("txtAddBlocksText");

    public static string txtApplySelectionText => Dictionary.multiLan.Translate("txtApplySelectionText");

    public static string txtDuplicateMessage => Dictionary.multiLan.Translate("txtDuplicateMessage");

    /// <summary>
    /// The key differs from the property name: it reads 'lbAdjustUser', so the .lang file needs
    /// that key and not 'lbAdjustUsertext'.
    /// </summary>
    public static string lbAdjustUsertext => Dictionary.multiLan.Translate("lbAdjustUser");

    /// <summary>
    /// Likewise reads 'lbAdjustAssign', dropping the 'text' ending of the property name.
    /// </summary>
    public static string lbAdjustAssigntext => Dictionary.multiLan.Translate("lbAdjustAssign");








    /// <summary>
    /// From here down comes a second group: warnings, message titles and bodies, combo-box items
    /// and list show and hide labels. Each is keyed by its own name.
    /// </summary>
    public static string MultipleFamilySelectionWarning => Dictionary.multiLan.Translate("MultipleFamilySelectionWarning");

    public static string btnMultipleFamilyIgnore => Dictionary.multiLan.Translate("btnMultipleFamilyIgnore");

    public static string btnMultipleFamilyMove => Dictionary.multiLan.Translate("btnMultipleFamilyMove");

    public static string msgWrongDWGTitle => Dictionary.multiLan.Translate("msgWrongDWGTitle");

    public static string msgWrongDWGMain => Dictionary.multiLan.Translate("msgWrongDWGMain");

    public static string msgNotSupportedCADTitle => Dictionary.multiLan.Translate("msgNotSupportedCADTitle");

    public static string msgNotSupportedCADMain => Dictionary.multiLan.Translate("msgNotSupportedCADMain");
    
    public static string familyGroupedComboxNONEItem => Dictionary.multiLan.Translate("familyGroupedComboxNONEItem");
    
    public static string familyGroupedComboxVariousItem => Dictionary.multiLan.Translate("familyGroupedComboxVariousItem");

    public static string btnShowListItem => Dictionary.multiLan.Translate("btnShowListItem");

    public static string btnHideListItem => Dictionary.multiLan.Translate("btnHideListItem");

    public static string lbPickObjectItem => Dictionary.multiLan.Translate("lbPickObjectItem");

    /// <summary>
    /// The key keeps the spelling 'Instacne' of the property name, so the matching .lang entry must
    /// use that spelling exactly.
    /// </summary>
    public static string lbSelectFamilyInstacneItem => Dictionary.multiLan.Translate("lbSelectFamilyInstacneItem");
  }


}
