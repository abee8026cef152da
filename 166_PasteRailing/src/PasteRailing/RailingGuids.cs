namespace PasteRailing
{
    /// <summary>
    /// The fixed ids of the tool's updaters and of the options schema kept on a railing; each is its own, so that
    /// they can be registered side by side.
    /// </summary>
    public static class RailingGuids
    {
        public const string OptionsStorage = "5b727083-eec8-4b95-94bc-f13c977cc74c";

        public const string RailingWallGeometryChangeUpdater = "88445174-7f41-4562-9a26-5b58460c7bb7";

        public const string RailingGeometryChangeUpdater = "3190a152-bf33-4815-ab9e-8e0b19b3b675";

        public const string DisactivateUpdater = "2a899b9e-6ffb-4cfd-963e-4efcffec5054";

        public const string RailingChangeTypeUpdater = "dd6b69bc-7c7c-41f0-9777-dbca36164dc6";
    }
}
