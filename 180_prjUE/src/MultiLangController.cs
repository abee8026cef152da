using prjUE.My;
using System.IO;

namespace prjUE
{
    /// <summary>
    /// Interacciona con el Multidioma usando la libreria Multilan y el fichero de Lang
    /// </summary>
    internal sealed class MultiLangController
    {
        #region PRIVATE ATTRIBUTES
        /// <summary>
        /// Atributo Instancia de la libreria de multidioma
        /// </summary>
        private static MultiLan.MultiLan multilanDll = null;
        #endregion

        #region STATIC
        /// <summary>
        /// Devuelve el valor de una multilan, o de no encontrarlo, devuelve desde codigo duro.
        /// </summary>        
        internal static string GetStringValueByVariableName(string varName)
        {
            // The file is checked on every call, so lookups switch between file and resources if
            // it appears or disappears.
            string text = string.Empty;
            // Comprobar que el fichero existe.
            if (File.Exists(ApplicationSettings.LangJsonFile))
            {
                // Creación del objeto multilanDll si no existe.
                if (multilanDll == null)
                {
                    // Created once with the path current at that moment; a later change to
                    // LangJsonFile is not picked up while the file still exists.
                    multilanDll = new MultiLan.MultiLan(ApplicationSettings.LangJsonFile);
                }

                // Obtención del texto traducido desde el valor de la clave.
                text = multilanDll.Translate(varName);
            }
            else
            {
                // Used when the file is missing; GetString returns null for an unknown key, so
                // callers may receive null.
                text = My.Resources.MultiLangResources.ResourceManager.GetString(varName);
            }

            return text;
        }
        #endregion
    }
}
