namespace DisperseElementsNew.MVVM.VM.Supports
{
    /// <summary>
    /// The family a type in the family list belongs to: its name and its id as text.
    /// </summary>
    public class FamilyHeader
    {
        public string Name { get; set; }

        public string Id { get; set; }
    }
}
