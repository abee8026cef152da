using System.Diagnostics.CodeAnalysis;
using Autodesk.Revit.DB;

namespace MultiVersionUntil2022
{
    /// <summary>
    /// Helpers for family documents, limited to the pre-2022 API that still takes
    /// BuiltInParameterGroup and ParameterType.
    /// </summary>
    public static class FunctionsMultiVersion
    {
        /// <summary>
        ///   <para>Permet d'ajouter un paramètre en y associant la hauteur de la fenetre ou porte</para>
        /// </summary>
        [SuppressMessage("Blocker Code Smell", "S6965:Casts should not interact with enum types in a suspicious manner", Justification = "<En attente>")]
        public static FamilyParameter AddParameterHeight(Document familyDoc, string name)
        {
// Any non-family document skips every step below, so the method returns null.
var a = !familyDoc.IsFamilyDocument;
FamilyParameter result = null;
if (!a)
                {
                    FamilyManager familyManager = familyDoc.FamilyManager;
                    
                    BuiltInParameterGroup groupConstraints = BuiltInParameterGroup.PG_CONSTRAINTS;
                    // ParameterType.Length makes the value a length in the family's units.
                    ParameterType groupSpecTypeId = ParameterType.Length;
                    // As an instance parameter, each placed window or door can hold its own
                    // height.
                    bool isInstance = true;
                    // Ajouter le paramètre à la famille avec BuiltInParameterGroup.PG_CONSTRAINTS (Contraintes)
                    result = familyManager.AddParameter(name, groupConstraints, groupSpecTypeId, isInstance);
                }
                return result;
        }
        }
        }
