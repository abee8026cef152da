/*
 * Holds the add-in's fixed settings: the table of its five shared parameters, their names and
 * GUIDs, the shared-file group names, updater and storage-schema identifiers, and a warning
 * dialog. ParametersSetter looks up ParamDefinitions by GUID to create shared definitions. It also
 * compares the table's names against existing parameters to detect duplicates, and parses the
 * storage GUID strings with new Guid to filter elements. Because almost all members are
 * expression-bodied properties, each read returns a fresh value rather than a shared instance.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.ExtensibleStorage;
using FilledRegionMy.IoC;

namespace FilledRegionMy.Common
{
    public static class Data
    {
        public static bool? savedStatusModify = null;

        public static bool IsAlertMessageNeeded = false;

        /// <summary>
        /// Keyed by parameter GUID. Each entry gives the name, whether users may edit the value,
        /// whether it is bound per instance or per type, and the spec type. The keys and names are
        /// read through properties rather than fields, so this initializer does not depend on where
        /// those members appear in the class. The GUID properties build a new Guid on every read,
        /// but Guid compares by value, so lookups still match.
        /// </summary>
        public static Dictionary<Guid, ParamDefinition> ParamDefinitions =
                                                      new Dictionary<Guid, ParamDefinition>()
                { { ParamModifiableGUID, new ParamDefinition(ParamModifiableName, true, BindingType.Instance,
                                                         SpecTypeId.Boolean.YesNo) },
                  { ParamHostElementGUID, new ParamDefinition(ParamHostElementName, false, BindingType.Instance,
                                                         SpecTypeId.String.Text) },
                  { ParamUpdatePatternGUID, new ParamDefinition(ParamUpdatePatternName, true, BindingType.Type,
                                                         SpecTypeId.Boolean.YesNo) },
                  { ParamHostedMaterialGUID, new ParamDefinition(ParamHostedMaterialName, false, BindingType.Type,
                                                         SpecTypeId.String.Text) },
                  { ParamHostedTypeGUID, new ParamDefinition(ParamHostedTypeName, false, BindingType.Type,
                                                         SpecTypeId.String.Text) }
                };

        /// <summary>
        /// Name of the group that GetOrCreateDefinitionGroup finds or creates in the shared
        /// parameter file.
        /// </summary>
        public static string DefinitionFileGroupName = "FilledRegionMy SPF";

        public static string PreviousDefinitionFileGroupName = "FillRegion SPF";

        #region Updater GUID
        /// <summary>
        /// Each identifier below is a constant string returned unchanged on every read, so it stays
        /// the same across sessions.
        /// </summary>
        public static string FloorTopoUpdaterGuid => "47086E7C-702D-4D99-9258-571CFA42CF7E";

        public static string LayerChangeUpdaterGuid => "CE188A3C-EC8C-4737-BEEE-ACAEE2E3C441";

        public static string MaterialUpdaterGuid => "7FDCA19B-CC31-4938-A699-508D68AE2917";

        public static string FloorTypeUpdaterGuid => "62C3DC08-A76A-44C5-A611-72EA2E6C1E1E";

        public static string TopoChangeUpdaterGuid => "A07E1990-B086-4D76-9F85-EEB35659A914";

        public static string AddedElementUpdaterGuid => "DFEB8C8D-BE4A-4D4D-8A90-F4C754670BC4";

        public static string ElemDeleteUpdaterGuid => "C3FB0574-C2C4-4FB6-8454-2BE3AB85C24D";

        public static string OrphanedElementsUpdaterGuid => "3B1D6141-686F-4C29-906F-B0F06C9F8A40";

        public static string TopoGeometryChangeUpdaterGuid => "B2E23406-0F6B-43F6-9305-BCAE064FCFEB";

        public static string TopoMaterialChangeUpdaterGuid => "8C95E26E-D4BA-49CC-9413-5C88312FBAC6";

        public static string DuplicateMaterialUpdaterGuid => "028ECBBD-C871-4DD9-A006-3A33FD04073F";

        public static string MaterialChangeUpdaterGuid => "40AED46D-C859-420C-AA61-F2FA456B0D31";

        public static string MaterialDeleteUpdaterGuid => "F0691284-3E69-4F0A-B650-B0C437DF9A62";

        public static string OrphanedMaterialUpdaterGuid => "3AC3EFA6-63C1-4EE2-9407-3F69A5E45897";

        public static string FloorTypeChangeUpdaterGuid => "A77663DF-89CB-4C17-8AA5-C536B99D358A";

        public static string FloorTypeModifyUpdaterGuid => "8AF24EE1-7FC5-4791-BEF7-A456F2D97FC6";

        public static string FloorTypeDuplicateUpdaterGuid => "0BF70E1E-C6FA-4FFB-B94F-F3B7F3A18D8F";

        public static string FloorGeometryChangeUpdaterGuid => "CC019EBD-F7D8-4058-BBA3-71E9361CEFA5";

        public static string ToposolidGeometryChangeUpdaterGuid => "B2D393FA-58E8-4B92-8A23-F66F9B7333E8";
        #endregion

        #region Schema GUID
        /// <summary>
        /// ParametersSetter parses MaterialStorageGuid and IdentityStorageGuid with new Guid, so
        /// these strings must keep a valid GUID format or that parse throws FormatException.
        /// </summary>
        public static string IdentityStorageGuid => "2E85C71F-9042-4413-9FD1-5A0D62022BD9";

        public static string MaterialStorageGuid => "B3A0AA43-CFBE-4F1B-9BC5-9D110A79A734";

        public static string TypeNameStorageGuid => "BD063E13-2071-4C6A-B37F-03C75C547DF1";
        public static string BorderPointsStorageGuid => "CAC1FB0A-DFF0-4EF1-B613-630A0B9C0638";

        public static string ParentTypeStorageGuid => "7A9F3DD5-4763-47BA-88B1-29B7A652EAB9";

        public static string FloorTypeIdStorageGuid => "C62A7E7A-6931-4F32-8DEA-D92905317377";

        public static string ToposolidTypeIdStorageGuid => "A8A30E53-53B0-45BF-8585-9C40BDFABC78";

        public static string MaterialSideStorageGuid => "6442D799-B75A-4F5C-BB75-99D63A2514E2";
        #endregion

        #region Parameters
        /// <summary>
        /// Names pair with the GUID beneath them. ParametersSetter matches these names against
        /// existing parameter names ignoring case, to find parameters that share a name but not the
        /// GUID.
        /// </summary>
        public static string ParamModifiableName => "FRM_Параметры_Модификация возможна";

        public static Guid ParamModifiableGUID => new Guid("12F2A657-93AF-4E0B-BB33-827A0C936994");

        public static string ParamHostElementName => "FRM_Параметры_Элемент-основа";

        public static Guid ParamHostElementGUID => new Guid("C4C190C0-ACEE-40C0-99FB-C300EC4D80EC");

        /// <summary>
        /// The doubled backslash is a C# escape, so the stored name contains a single backslash.
        /// </summary>
        public static string ParamUpdatePatternName => "FRM_Параметры_Разрешить обновление\\вращение штриховки";

        public static Guid ParamUpdatePatternGUID => new Guid("FC6A6EA0-C94F-4108-B271-DF4A6E9FAF06");

        public static string ParamHostedMaterialName => "FRM_Параметры_Материал основы";

        public static Guid ParamHostedMaterialGUID => new Guid("14F8CC8D-5F74-43C0-9879-17F0173508D9");

        public static string ParamHostedTypeName => "FRM_Параметры_Элемент-основа (тип)";

        public static Guid ParamHostedTypeGUID => new Guid("66E72238-AFFB-4F40-A5C8-5A2503C77D50");
        #endregion

        #region Defaults
        public static string DefaultMaterialName => "<По категории>";
        #endregion

        /// <summary>
        /// Shows a modal warning with only an OK button. The title and body each go through
        /// AppResources.GetString before display.
        /// </summary>
        public static void ShowTypeWithDifferentMaterialExistAllertMessage()
        {
            // The body fragments are joined at compile time into one string passed as a single
            // argument, so editing any fragment changes the whole text handed to
            // AppResources.GetString.
            TaskDialog taskDialog = new TaskDialog(AppResources.GetString("Внимание!"))
            {
                CommonButtons = TaskDialogCommonButtons.Ok,
                MainContent = AppResources.GetString("В модели существуют элементы с одинаковыми именами, "
                              + "но разными свойствами. \nОни были исключены из списка "
                              + "совпадающих со штриховками. \nПроверьте параметры исключённых штриховок. "
                              + "\n\nИногда штриховки могут реагировать "
                              + "на изменения геометрии или изменения материала небезопасно. "
                              + "\n\nЕсли хотите, чтобы штриховки были распознаны как одинаковые, то удалите копии типов со штриховками, "
                              + "назовите их одинаково, но не совпадающе при нажатых клавишах shift и alt.")
            };

            // With only an OK button there is no choice to act on, so the returned result is
            // discarded.
            _ = taskDialog.Show();
        }
    }
}
