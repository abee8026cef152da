/*
 * Saves and reads back a path and a restored flag.
 */
namespace CurveDrawerNS.Entities.RegistryManagerNS;

public interface IRegistryManager
{
    void SavePath(string path);
    string GetPath();
    void SaveStatus(bool isRestored);
    bool GetStatus();
}
