// Stand-in for System.Management under Mono: a data management object.
namespace System.Management
{
    public class ManagementObject : ManagementBaseObject
    {
    }
}
