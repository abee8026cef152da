using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using System;
using System.Collections.Generic;

namespace FilledRegionMy.Common
{
    /// <summary>
    /// Общие статические данные программы
    /// </summary>
    public static class Data
    {
        /// <summary>
        /// Three-state flag: null means no status has been saved yet, so callers can tell "unset"
        /// apart from an explicit false.
        /// </summary>
        public static bool? savedStatusModify = null;

        
        /// <summary>
        /// Флаг того, нужно ли показывать сообщение пользователю о смене параметров у типов/штриховок штриховок
        /// </summary>
        public static bool IsAlertMessageNeeded;
        #region Параметры штриховок
        /// <summary>
        /// Стандартные параметры штриховок и типов штриховок.
        /// Ключ - GUID, значение - данные параметра
        /// </summary>
        public static Dictionary<Guid, ParamDefinition> ParamDefinitions = new Dictionary<Guid, ParamDefinition>
        {
            {ParamModifiableGUID, new ParamDefinition(ParamModifiableName, true, BindingType.Instance, SpecTypeId.Boolean.YesNo) },
            {ParamHostElementGUID, new ParamDefinition(ParamHostElementName, false, BindingType.Instance, SpecTypeId.String.Text) },
            {ParamUpdatePatternGUID, new ParamDefinition(ParamUpdatePatternName, true, BindingType.Type, SpecTypeId.Boolean.YesNo) },
            {ParamHostedMaterialGUID, new ParamDefinition(ParamHostedMaterialName, false, BindingType.Type, SpecTypeId.String.Text) },
            {ParamHostedTypeGUID, new ParamDefinition(ParamHostedTypeName, false, BindingType.Type, SpecTypeId.String.Text) },
        };
        /// <summary>
        /// Имя группы файла общих параметров
        /// </summary>
        public static string DefinitionFileGroupName = "FilledRegionMyParams";
        /// <summary>
        /// Group name used by an earlier layout of the shared parameter file; the current group is
        /// DefinitionFileGroupName, and this one is kept only for recognising parameters created
        /// under it.
        /// </summary>
        public static string PreviousDefinitionFileGroupName = "FilledRegion";
        #endregion

        #region Updaters
        /// <summary>
        /// GUID-идентификатор обновлятора измнения топоосновы для пола
        /// </summary>
        public static string FloorTopoUpdaterGuid => "70265AB1-5F43-4DAC-80ED-A5DBE75FFE61";

        /// <summary>
        /// GUID-идентификатор обновлятора изменения слоёв материалов
        /// </summary>
        public static string LayerChangeUpdaterGuid => "28898AB3-5AF1-4D6A-8CD0-3197132FA4D8";

        /// <summary>
        /// GUID-идентификатор обновлятора изменения опций отображения штриховки в реплах для вида
        /// </summary>
        public static string MaterialUpdaterGuid => "BF2CCD06-D90D-468F-9DB8-978F6347A653";

        /// <summary>
        /// GUID-идентификатор обновлятора смены типа пола (для блокировки его изменения)
        /// </summary>
        public static string FloorTypeUpdaterGuid => "8B181E25-28A1-400E-916F-01CF12C39514";
        
        /// <summary>
        /// GUID-идентификатор обновлятора изменения топоосновы в плане, 
        /// не связанного с полами и подосновами (чтобы точно срабатывал при изменении отверстий)
        /// </summary>
        public static string TopoChangeUpdaterGuid => "FFFC652F-4337-49C7-9AF0-1C0B9090C8A1";

        /// <summary>
        /// GUID-идентификатор обновлятора создания штриховки
        /// </summary>
        public static string AddedElementUpdaterGuid => "07BDB4C5-9245-452E-A387-1941192B27E3";

        /// <summary>
        /// GUID-идентификатор обновлятора удаления штриховки
        /// </summary>
        public static string ElemDeleteUpdaterGuid => "A3817B6C-5F5F-4336-B43A-FA4254FA6B6D";

        /// <summary>
        /// GUID-идентификатор обновлятора удаления вложенных элементов штриховок
        /// </summary>
        public static string OrphanedElementsUpdaterGuid => "5E804E2A-97FC-403C-B906-DD5FB2A1400E";



        /// <summary>
        /// Each updater GUID must be unique among registered updaters, because the host rejects
        /// registering a second updater with an id already in use.
        /// </summary>
        public static string TopoGeometryChangeUpdaterGuid => "7244E8AA-5579-47B3-8A77-05D28D1837EC";

        /// <summary>
        /// Registered separately from the geometry updater so material changes on topography can be
        /// handled without reacting to every shape edit.
        /// </summary>
        public static string TopoMaterialChangeUpdaterGuid => "C029EC21-BD07-4A6D-B69D-064D638EF29C";

        /// <summary>
        /// Fires when a material is duplicated, so the duplicate can get its own region type
        /// instead of sharing the source's.
        /// </summary>
        public static string DuplicateMaterialUpdaterGuid => "BBA5D848-F814-4585-95FE-1E3C3ED3BCC5";

        /// <summary>
        /// Same GUID string as MaterialUpdaterGuid, so both names refer to one updater id;
        /// registering both as separate updaters would collide.
        /// </summary>
        public static string MaterialChangeUpdaterGuid => "BF2CCD06-D90D-468F-9DB8-978F6347A653";

        /// <summary>
        /// GUID-идентификатор обновлятора удаление типов штриховок
        /// </summary>
        public static string MaterialDeleteUpdaterGuid => "21A0CBCB-4ABD-49C1-BC21-DBF15879C991";

        /// <summary>
        /// Handles region types whose material has gone, mirroring OrphanedElementsUpdaterGuid for
        /// regions.
        /// </summary>
        public static string OrphanedMaterialUpdaterGuid => "F07A9EF5-3048-41DF-A7B3-E57018356117";

        /// <summary>
        /// The floor-type updaters are split by change, modify and duplicate so each trigger can be
        /// registered and removed on its own.
        /// </summary>
        public static string FloorTypeChangeUpdaterGuid => "0E8B82F8-5786-4F0D-9E64-48E3F3A030B6";

        /// <summary>
        /// Reacts to edits made inside an existing floor type, as distinct from switching a floor
        /// to another type.
        /// </summary>
        public static string FloorTypeModifyUpdaterGuid => "29060F48-3C92-452E-9AF0-0D898CD27FDA";

        /// <summary>
        /// Reacts to a floor type being duplicated, so the copy can be tied to its own region type.
        /// </summary>
        public static string FloorTypeDuplicateUpdaterGuid => "40D49787-89BF-49B2-9CD9-49B618B90A71";



        /// <summary>
        /// GUID-идентификатор обновлятора изменения геометрии полов 
        /// для поиска элементов-штриховок, размещённых на полу
        /// </summary>
        public static string FloorGeometryChangeUpdaterGuid => "52078BE5-7B02-4B55-B544-049C807E56AB";

        /// <summary>
        /// GUID-идентификатор обновлятора изменения геометрии подоснов
        /// для поиска элементов-штриховок, размещённых на подоснове
        /// </summary>
        public static string ToposolidGeometryChangeUpdaterGuid => "C8C5BEF5-B26D-49F5-AC1E-0894935EC8AB";
        #endregion

        #region Схемы для extensible storage
        /// <summary>
        /// GUID схемы extensible storage для ссылки на хоста штриховки
        /// </summary>
        public static string IdentityStorageGuid => "0DE744B8-543F-4C6C-AA57-3BCA3096B46C";

        /// <summary>
        /// GUID схемы extensible storage для типа материала
        /// </summary>
        public static string MaterialStorageGuid => "7A0283C7-6E5D-452D-A8B8-F69BCCD7534E";
       
        /// <summary>
        /// GUID схемы extensible storage для имён типов штриховок
        /// </summary>
        public static string TypeNameStorageGuid => "D46557CA-0CC3-4615-9536-57FDC1376842";

        /// <summary>
        /// GUID схемы extensible storage для границы штриховки для дубликата
        /// </summary>
        public static string BorderPointsStorageGuid => "6422B595-B0C8-481C-B293-DEBE5DA06A49";

        /// <summary>
        /// GUID схемы extensible storage ссылки на родительский тип перекрытия
        /// </summary>
        public static string ParentTypeStorageGuid => "EFA3F0E0-2A23-40B9-BC97-CA0DBD971F56";

        /// <summary>
        /// GUID схемы extensible storage id типа перекрытия у типа штриховок
        /// </summary>
        public static string FloorTypeIdStorageGuid => "F018BEB0-32FA-4F2A-86A3-2A6E4D4C9063";

        /// <summary>
        /// GUID схемы extensible storage id типа топоосновы у типа штриховок
        /// </summary>
        public static string ToposolidTypeIdStorageGuid => "4FE60E28-19D0-4CC3-ABEA-E44ED7BF6ED4";

        /// <summary>
        /// Guid схемы extensible storage, содержащей привязку штриховки к какой-либо из её сторон элемента-хоста
        /// </summary>
        public static string MaterialSideStorageGuid => "1B8C9B38-7510-42CE-8F08-1A7EDC38BDF0";

        /// <summary>
        /// GUID of the extensible-storage schema of the document tracker, whose flag turns the updaters
        /// off for the document
        /// </summary>
        public static string DocumentTrackerGuid => "F713F4E7-E902-4F44-A90C-FAD28E22DD56";

        /// <summary>
        /// Field of the document tracker that holds the flag ("true" turns the updaters off)
        /// </summary>
        public static string TraversedByAppName => "TraversedByApp";
        #endregion

        #region Параметры
        /// <summary>
        /// Имя параметра штриховки "Изменяемый"
        /// </summary>
        public static string ParamModifiableName => "ИзменяемыйМой";
        
        /// <summary>
        /// GUID параметра штриховки "Изменяемый"
        /// </summary>
        public static Guid ParamModifiableGUID => new Guid("557439C9-9599-42B7-8BEF-DB57F57BAFDD");

        /// <summary>
        /// Имя параметра штриховки с id элемента-хоста
        /// </summary>
        public static string ParamHostElementName => "ID элемента-хоста";
        
        /// <summary>
        /// GUID параметра штриховки с id элемента-хоста
        /// </summary>
        public static Guid ParamHostElementGUID => new Guid("561dcbc7-52f8-4fd4-aa66-1ff7d65aa5da");

        /// <summary>
        /// Имя параметра типа штриховки "Изменять по шаблону"
        /// </summary>
        public static string ParamUpdatePatternName => "Изменять_по_шаблонуМой";
        
        /// <summary>
        /// GUID параметра типа штриховки "Изменять по шаблону"
        /// </summary>
        public static Guid ParamUpdatePatternGUID => new Guid("4bf7ecec-2356-4055-b387-64ca3b4c5fee");

        /// <summary>
        /// Имя параметра типа штриховки с именем его материала
        /// </summary>
        public static string ParamHostedMaterialName => "Имя_материала_временное";
        
        /// <summary>
        /// GUID параметра типа штриховки с именем его материала
        /// </summary>
        public static Guid ParamHostedMaterialGUID => new Guid("A1828ED5-60D2-404C-8C64-88148A128294");
        
        /// <summary>
        /// Имя параметра типа штриховки с его именем
        /// </summary>
        public static string ParamHostedTypeName => "Имя_типа_штриховки";
        
        /// <summary>
        /// GUID параметра типа штриховки с с его именем
        /// </summary>
        public static Guid ParamHostedTypeGUID => new Guid("BD3DADB3-6646-4675-9C28-FF904920016F");
        


        /// <summary>
        /// Имя стандартного типа штриховки
        /// </summary>
        public static string DefaultMaterialName => "Дефолтный_тип_штриховки_MyMod_2024";

        /// <summary>
        /// Host type name written on filled region types made for topography surfaces, which have no type
        /// </summary>
        public static string DefaultAreaName => "Топоповерхность";

        /// <summary>
        /// Suffix of the name of a region type drawn for the exterior side of its host
        /// </summary>
        public static string ExteriorSideName => "_Наружная";

        /// <summary>
        /// Suffix of the name of a region type drawn for the interior side of its host
        /// </summary>
        public static string InteriorSideName => "_Внутренняя";

        /// <summary>
        /// Names under which the host holds its solid fill pattern (Russian and English templates)
        /// </summary>
        public static List<string> GetSolidPatternNames()
        {
            return new List<string> { "<Сплошная заливка>", "<Solid fill>" };
        }
        #endregion

        /// <summary>
        /// Показать сообщение о том, что у старого и нового типов отличается материал
        /// </summary>
        public static void ShowTypeWithDifferentMaterialExistAllertMessage()
        {
            // Title and body text come from localisation keys, so the wording depends on the
            // current interface language.
            TaskDialog taskDialog = new TaskDialog(Localizer.Translate("AttemptChangeType"))
            {
                CommonButtons = TaskDialogCommonButtons.Ok,
                MainContent = Localizer.Translate("MaterialAlreadyExistUpdateChange"),
            };

            // Modal: execution waits here until the user closes the dialog.
            taskDialog.Show();
        }
    }
}
