namespace RevitLegendGenerator.Entities.Embedded
{
    public interface IRevitResourcesFactory
    {
        string GetSourceLegendFamily(string targetFamilyName);

        string GetSourceLegendProject();
    }
}
