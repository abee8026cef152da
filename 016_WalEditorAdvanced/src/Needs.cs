using WalEditorAdvancedData;

namespace WalEditorAdvanced
{
    /// <summary>
    /// The texts the wall editor stores: the placeholder of an empty id, and the answers to
    /// "add the neighbour walls?" kept by DontAskParameter (whose unset answer, Yes, means ask).
    /// </summary>
    internal static class Needs
    {
        public static string None = nameof(None);

        public static string WhatToDo = StringConst.sYes;

        public static string AddSizeWalls = nameof(AddSizeWalls);

        public static string DontAddSideWalls = nameof(DontAddSideWalls);
    }
}
