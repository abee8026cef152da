// Stand-in for System.Management under Mono: a query of the management service, which this machine does not have.
namespace System.Management
{
    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string queryString)
        {
        }

        // No management provider answers here, so every query finds no objects.
        public ManagementObjectCollection Get() => new ManagementObjectCollection(new ManagementBaseObject[0]);
    }
}
