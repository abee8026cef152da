namespace InsertCivilData.Entities.SolidMaterialChangerNS
{
    /// <summary>
    /// The material changer's multi-language texts (transaction names): their table is not shipped,
    /// so a key comes back as itself.
    /// </summary>
    internal static class Language
    {
        public static string GetFunctionFromMultilanguageString(string key) => key;
    }
}
