/*
 * Contract that gives a mass template path for a version string and copies a default shortcut file
 * into a directory.
 */
namespace InsertCivilData.Entities.ResourceFactoryNS
{
    internal interface IResourceFactory
    {
        string GetPathForMassTemplate(string version);

        void CopyDefaultShortCutFile(string directoryPath);
    }
}
