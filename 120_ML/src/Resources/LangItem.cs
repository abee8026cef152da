namespace ML.Resources
{
    /// <summary>
    /// What the element modification updater reads: the fields of the stored cross lines (as
    /// RevitProjectCrossLineStorage writes them), its own id (the GUID its key names) and its texts,
    /// which the first commit does not hold, so each key stands for itself.
    /// </summary>
    internal static class LangItem
    {
        /// <summary>The note ids of a stored cross line.</summary>
        internal const string str_4f4ae1b732464fb6bb8919324bd331e41 = "_bigElevations";

        /// <summary>The view a cross line was stored for.</summary>
        internal const string str_8b463d217af34d7ba289b7880946cbab1 = "_view_";

        /// <summary>The note positions of a stored cross line.</summary>
        internal const string str_8e20623fa3824828a6fb4e1bef313efb1 = "_bigElevationsPositions";

        /// <summary>The elements the crossed contours were made from.</summary>
        internal const string str_26bce41ec57c4c71b5dfe9644feee780 = "_IsogypsumsIds";

        internal const string str_e8b8033b30a4468da384ee5cf2fdbab41 = "e8b8033b-30a4-468d-a384-ee5cf2fdbab4";

        internal const string str_d17ebaeac632441ebb75c28a6f99b24d5 = nameof(str_d17ebaeac632441ebb75c28a6f99b24d5);

        internal const string str_117dd06de2f7483fa4c99bf1cca004061 = nameof(str_117dd06de2f7483fa4c99bf1cca004061);

        internal const string str_f88cbb2e0c5c46939774eb147196f7d91 = nameof(str_f88cbb2e0c5c46939774eb147196f7d91);

        internal const string str_47a8363a02fe453aa14860aef09135251 = nameof(str_47a8363a02fe453aa14860aef09135251);

        internal const string str_e5cd7c51a64b45bc8f53d9bbec3d906d1 = nameof(str_e5cd7c51a64b45bc8f53d9bbec3d906d1);
    }
}
