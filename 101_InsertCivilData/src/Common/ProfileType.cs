namespace InsertCivilData.Common
{
    internal enum ProfileType
    {
        Existed,
        Design
    }
}
