namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The view model's fixed texts: the names of the properties it raises changes for, the colours of its
/// panel gradient and its About message. Each name reads as Class_Member_Text.
/// </summary>
internal static class Strings
{
    public const string MainModel_AdditionalPanelBackground_AdditionalPanelBackground = "AdditionalPanelBackground";

    public const string MainModel_AdditionalPanel_AdditionalPanel = "AdditionalPanel";

    public const string MainModel_AlignmentToolsViewModel_AlignmentToolsViewModel = "AlignmentToolsViewModel";

    public const string MainModel_CopyRotate_CopyRotate = "CopyRotate";

    public const string MainModel_CurveStyleColumnsNumber_CurveStyleColumnsNumber = "CurveStyleColumnsNumber";

    public const string MainModel_DisjoinRotate_DisjoinRotate = "DisjoinRotate";

    public const string MainModel_Disjoin_Disjoin = "Disjoin";

    public const string MainModel_FunctionColumnsNumber_FunctionColumnsNumber = "FunctionColumnsNumber";

    public const string MainModel_GetGradientBrush2_FF2E2E32 = "#FF2E2E32";

    public const string MainModel_GetGradientBrush2_FF5B5E6A = "#FF5B5E6A";

    public const string MainModel_GetGradientBrush2_FF7B7F8F = "#FF7B7F8F";

    public const string MainModel_GradientBrush_GradientBrush = "GradientBrush";

    public const string MainModel_IsChainEnabled_IsChainEnabled = "IsChainEnabled";

    public const string MainModel_IsChain_IsChain = "IsChain";

    public const string MainModel_IsCopyModify_IsCopyModify = "IsCopyModify";

    public const string MainModel_IsCopyToClipboardEnabled_IsCopyToClipboardEnabled = "IsCopyToClipboardEnabled";

    public const string MainModel_IsCutToClipboardEnabled_IsCutToClipboardEnabled = "IsCutToClipboardEnabled";

    public const string MainModel_IsDeleteButtonChecked_IsDeleteButtonChecked = "IsDeleteButtonChecked";

    public const string MainModel_IsDisjoinEnabled_IsDisjoinEnabled = "IsDisjoinEnabled";

    public const string MainModel_IsModifyMultipleEnabled_IsModifyMultipleEnabled = "IsModifyMultipleEnabled";

    public const string MainModel_IsModifyOffsetEnabled_IsModifyOffsetEnabled = "IsModifyOffsetEnabled";

    public const string MainModel_IsMultipleAlign_IsMultipleAlign = "IsMultipleAlign";

    public const string MainModel_IsMultiple_IsMultiple = "IsMultiple";

    public const string MainModel_IsPasteEnabled_IsPasteEnabled = "IsPasteEnabled";

    public const string MainModel_IsRadiusChecked_IsRadiusChecked = "IsRadiusChecked";

    public const string MainModel_IsRotationPointChangeAvailable_IsRotationPointChangeAvailable = "IsRotationPointChangeAvailable";

    public const string MainModel_IsToggleButtonChecked_IsToggleButtonChecked = "IsToggleButtonChecked";

    public const string MainModel_ModifyCopyVisibility_ModifyCopyVisibility = "ModifyCopyVisibility";

    public const string MainModel_ModifyOffsetString_ModifyOffsetString = "ModifyOffsetString";

    public const string MainModel_ModifyOffsetTextBoxBrush_ModifyOffsetTextBoxBrush = "ModifyOffsetTextBoxBrush";

    public const string MainModel_OffsetMode_OffsetMode = "OffsetMode";

    public const string MainModel_OffsetString_OffsetString = "OffsetString";

    public const string MainModel_OffsetTextBoxBrush_OffsetTextBoxBrush = "OffsetTextBoxBrush";

    public const string MainModel_OffsetVisibility_OffsetVisibility = "OffsetVisibility";

    public const string MainModel_OnGestureCommandExecuted_About = "About";

    public const string MainModel_OnGestureCommandExecuted_This_plugin_is_a_product_of_a_community_it_is_safe_to_use_Use_keyboard_or_maincolor_panel_ = "This plugin is a product of a community, it is safe to use. Use keyboard or maincolor panel.";

    public const string MainModel_RadiusString_RadiusString = "RadiusString";

    public const string MainModel_RadiusTextBoxBrush_RadiusTextBoxBrush = "RadiusTextBoxBrush";

    public const string MainModel_RadiusVisibility_RadiusVisibility = "RadiusVisibility";

    public const string MainModel_RotateAngleString_RotateAngleString = "RotateAngleString";
}
