namespace WalEditorAdvancedServices
{
    /// <summary>
    /// Where the wall editor keeps its settings in the registry: the folder, one value name per
    /// setting, and the text that stands for "yes".
    /// </summary>
    public static partial class Register
    {
        private static string AdviceAboutHostSide() => @"Software\WalEditorAdvanced";

        private static string AboutThemeWorkingWithRegister() => "UseLocationPoint";

        private static string weAreWorkingTogether() => "NeedCreateUnitTest";

        private static string DropAlert() => "MaxAngleBetweenTangent";

        private static string PersonallyWantYou() => "ShowProgressFormDuringUpdater";

        private static string AssembleSound() => "1";
    }

    /// <summary>The default of a yes/no setting before it is first written: no.</summary>
    internal static class IdsBefore
    {
        internal const string stringIddddd = "0";
    }

    /// <summary>The default of the largest angle between tangents, in degrees.</summary>
    internal static class IdsAfter
    {
        internal const string uiuiIDDDD = "5";
    }
}
