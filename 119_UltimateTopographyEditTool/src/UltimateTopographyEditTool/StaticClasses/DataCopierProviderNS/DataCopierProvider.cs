/*
 * Empty class with a public parameterless constructor and no state.
 */
namespace UltimateTopographyEditTool.StaticClasses.DataCopierProviderNS
{
    public class DataCopierProvider
    {
        public DataCopierProvider() { }
    }
}
