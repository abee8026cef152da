namespace WalEditorAdvancedServices
{
    /// <summary>
    /// The hidden names of the wall editor's registry settings (the folder, one value name per setting,
    /// the text that stands for "yes", the defaults). No part gives their text, so each comes back as
    /// its key as text, as the project's hidden strings do.
    /// </summary>
    public static partial class Register
    {
        private static string AdviceAboutHostSide() => "#" + nameof(AdviceAboutHostSide);

        private static string AboutThemeWorkingWithRegister() => "#" + nameof(AboutThemeWorkingWithRegister);

        private static string weAreWorkingTogether() => "#" + nameof(weAreWorkingTogether);

        private static string DropAlert() => "#" + nameof(DropAlert);

        private static string PersonallyWantYou() => "#" + nameof(PersonallyWantYou);

        private static string AssembleSound() => "#" + nameof(AssembleSound);
    }

    /// <summary>The hidden default of a yes/no setting before it is first written.</summary>
    internal static class IdsBefore
    {
        internal const string stringIddddd = "#" + nameof(stringIddddd);
    }

    /// <summary>The hidden default of the largest angle between tangents.</summary>
    internal static class IdsAfter
    {
        internal const string uiuiIDDDD = "#" + nameof(uiuiIDDDD);
    }
}
