/*
 * Plain holder for one face-material list entry: a display name, an element id kept as a string,
 * and a flag marking the 'By elements' choice.
 */
namespace CurbRampCreator.CurbRampCreatorView.ViewEntities
{
    public class EnvFaceMaterial
    {
        string name;
        string id;
        bool byElements = false;

        #region Properties

        public string Name { get => name; set => name = value; }
        public string Id { get => id; set => id = value; }
        public bool ByElements { get => byElements; set => byElements = value; }

        #endregion
    }
}
