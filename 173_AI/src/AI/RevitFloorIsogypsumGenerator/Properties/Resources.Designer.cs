using System.CodeDom.Compiler;
using System.Globalization;
using System.Resources;

namespace AI.RevitFloorIsogypsumGenerator.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    public class Resources
    {
        private static ResourceManager resourceManager;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("AI.RevitFloorIsogypsumGenerator.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceManager;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        public static string ApplyToAllFloorsPrompt => ResourceManager.GetString("ApplyToAllFloorsPrompt", resourceCulture);

        public static string AutomaticalIsogypsumUpdateDialogPrompt => ResourceManager.GetString("AutomaticalIsogypsumUpdateDialogPrompt", resourceCulture);

        public static string AutomaticalIsogypsumUpdateDialogTitle => ResourceManager.GetString("AutomaticalIsogypsumUpdateDialogTitle", resourceCulture);

        public static string AutomaticalIsogypsumUpdateDontAskAgainPrompt => ResourceManager.GetString("AutomaticalIsogypsumUpdateDontAskAgainPrompt", resourceCulture);

        public static string Cancel => ResourceManager.GetString("Cancel", resourceCulture);

        public static string CreateIsogypsumsTransactionName => ResourceManager.GetString("CreateIsogypsumsTransactionName", resourceCulture);

        public static string CreateSettingsHeader => ResourceManager.GetString("CreateSettingsHeader", resourceCulture);

        public static string CreateTerracesTransactionName => ResourceManager.GetString("CreateTerracesTransactionName", resourceCulture);

        public static string EmptyInputBoxInstructionsPrompt => ResourceManager.GetString("EmptyInputBoxInstructionsPrompt", resourceCulture);

        public static string FloorDoesNotHaveEnoughSlopeWarning => ResourceManager.GetString("FloorDoesNotHaveEnoughSlopeWarning", resourceCulture);

        public static string FloorIsogypsumsPrompt => ResourceManager.GetString("FloorIsogypsumsPrompt", resourceCulture);

        public static string InvalidStepValuePrompt => ResourceManager.GetString("InvalidStepValuePrompt", resourceCulture);

        public static string IsogypsumSchemaId => ResourceManager.GetString("IsogypsumSchemaId", resourceCulture);

        public static string IsogypsumSchemaId_2024 => ResourceManager.GetString("IsogypsumSchemaId_2024", resourceCulture);

        public static string LineStylePrompt => ResourceManager.GetString("LineStylePrompt", resourceCulture);

        public static System.Drawing.Bitmap logo => (System.Drawing.Bitmap)ResourceManager.GetObject("logo", resourceCulture);

        public static string OK => ResourceManager.GetString("OK", resourceCulture);

        public static string RemoveFloorLinkedIsogypsumsPrompt => ResourceManager.GetString("RemoveFloorLinkedIsogypsumsPrompt", resourceCulture);

        public static string RemoveSelectedFloorsIsogypsumsTransactionName => ResourceManager.GetString("RemoveSelectedFloorsIsogypsumsTransactionName", resourceCulture);

        public static string SelectFloorsPrompt => ResourceManager.GetString("SelectFloorsPrompt", resourceCulture);

        public static string UnitsPrompt => ResourceManager.GetString("UnitsPrompt", resourceCulture);

        public static string UpdateIsogypsumsTransactionName => ResourceManager.GetString("UpdateIsogypsumsTransactionName", resourceCulture);

        public static string UpdateSettingsHeader => ResourceManager.GetString("UpdateSettingsHeader", resourceCulture);
    }
}
