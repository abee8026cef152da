namespace CurbRampCreator.Common
{
    /// <summary>
    /// The resource names of the ramp tool's texts; their texts are not shipped, so each name
    /// stands as its own text.
    /// </summary>
    public static class Constants
    {
        public static string Res_ManipulateRampCreation => nameof(Res_ManipulateRampCreation);
    }
}
