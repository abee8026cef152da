namespace EnvironmentTextBox
{
    public partial class EnvTextBox
    {
        /// <summary>Unit shown after a density, which is given per square metre.</summary>
        private const string STR_M2_PO_KSH = "/m²";
    }
}
