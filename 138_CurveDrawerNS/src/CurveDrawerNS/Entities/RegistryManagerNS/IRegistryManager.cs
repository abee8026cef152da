/*
 * Stores and reads back one path string and one boolean restored status.
 */
namespace CurveDrawerNS.Entities.RegistryManagerNS;

public interface IRegistryManager
{
    void SavePath(string path);

    string GetPath();

    void SaveStatus(bool isRestored);

    bool GetStatus();
}
