namespace prjAAWProperties.Properties
{
    /// <summary>
    /// The tool's language resources (lang.resx beside this file): the texts its window and
    /// transactions read when no language file is found.
    /// </summary>
    public class lang
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal lang()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("prjAAWProperties.Properties.lang", typeof(lang).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
