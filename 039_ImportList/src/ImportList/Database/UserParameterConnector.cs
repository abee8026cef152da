namespace ImportList.Database
{
    /// <summary>
    /// The names that the family import gives to what it makes: the word added to the name of a
    /// duplicated family type, and the name of the undo step that holds the whole import.
    /// </summary>
    internal static class UserParameterConnector
    {
        public const string ImportParameterName = "Import";

        public const string ResultParameterName = "Import list";
    }
}
