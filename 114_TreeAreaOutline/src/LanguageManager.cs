namespace TreeAreaOutline
{
    /// <summary>
    /// The maker's indexed text table (undo names of the region transactions): its texts are not
    /// shipped, so each index comes back as its key text ("#56").
    /// </summary>
    internal sealed class LanguageManager
    {
        public static LanguageManager Instance { get; } = new LanguageManager();

        public Texts Languages { get; } = new Texts();

        public sealed class Texts
        {
            public string this[int index] => "#" + index;
        }
    }
}
