using ML.Services.Implementation;

namespace ML.NewPickObjectAndOptionsBar.View.DBStorage
{
    /// <summary>
    /// The options bar's stored fields: the tool options that RevitIsogypsumToolsOptionsStorage reads.
    /// </summary>
    public static partial class ModelLineSettingsProjectStorageReadAndWrite
    {
        private const string storageField_color = RevitIsogypsumToolsOptionsStorageStringConstants.COLOR_DATA_STORAGE;

        private const string storageField_selectedLineName = RevitIsogypsumToolsOptionsStorageStringConstants.PREFIX_DATA_STORAGE;

        private const string storageField_UseCheckElevation = RevitIsogypsumToolsOptionsStorageStringConstants.CHECK_ELEVATIONS_DATA_STORAGE;
    }
}
