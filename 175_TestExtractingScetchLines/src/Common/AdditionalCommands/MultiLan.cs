namespace TestExtractingScetchLines.Common.AdditionalCommands
{
    /// <summary>
    /// The surface profile's translator: the maker's MultiLan reading the given language file.
    /// </summary>
    internal class MultiLan : global::MultiLan.MultiLan
    {
        public MultiLan(string path) : base(path)
        {
        }
    }
}
