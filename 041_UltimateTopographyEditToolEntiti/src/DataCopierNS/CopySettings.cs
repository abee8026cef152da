using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CurvesStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;
using UltimateTopographyEditTool.IoC;


namespace UltimateTopographyEditTool.Entities.DataCopierNS;

/// <summary>
/// Параметры копирования
/// </summary>
public class CopySettings {

   /// <summary>
   /// Копировать все параметры
   /// </summary>
   public bool CopyParameters { get; set; }


   /// <summary>
   /// Копировать все графические переопределения
   /// </summary>
   public bool CopyOverrideGraphicSettings { get; set; }


   /// <summary>
   /// Копировать размеры и марки
   /// </summary>
   public bool CopyDimensionsAndTags { get; set; }



   /// <summary>
   /// Копировать хосты
   /// </summary>
   public bool CopyHosts { get; set; }


   /// <summary>
   /// Копировать вырезы и соединения
   /// </summary>
   public bool CopyCutsAndJoints { get; set; }


   /// <summary>
   /// Перемещать хранилища
   /// </summary>
   public bool MoveStorages { get; set; }


   /// <summary>
   /// Подменять данные в хранилищах
   /// </summary>
   public bool SubstituteDataInStorages { get; set; }


   /// <summary>
   /// Копировать подобласти
   /// </summary>
   public bool CopySubregions { get; set; }


   /// <summary>
   /// Копировать выемки
   /// </summary>
   public bool CopyExcavations { get; set; }


   /// <summary>
   /// Копировать инструменты топоинструментария
   /// </summary>
   public bool CopyTopoToolsStorages { get; set; }


   /// <summary>
   /// Параметры, которые не нужно копировать
   /// </summary>
   public IList<BuiltInParameter> ParametersNotToCopy { get; set; } = new List<BuiltInParameter>();


   /// <summary>
   /// Хранилища, которые не нужно копировать
   /// </summary>
   public IList<Guid> StoragesNotToCopy { get; set; } = new List<Guid>();


   /// <summary>
   /// The constructor is private, so instances are created only through the static factories.
   /// </summary>
   private CopySettings() {
   }


   /// <summary>
   /// Параметры по умолчанию
   /// </summary>
   public static CopySettings GetEmptyCopySettings() {
      // Every flag is false and both exclusion lists are empty, so nothing is copied.
      return new CopySettings();
   }


   /// <summary>
   /// Полный состав параметров
   /// </summary>
   public static CopySettings GetFullCopySettings() {
      // MoveStorages and SubstituteDataInStorages are both set to true here, which differs from
      // the empty settings.
      return new CopySettings {
         CopyParameters = true,
         CopyOverrideGraphicSettings = true,
         CopyDimensionsAndTags = true,
         CopyHosts = true,
         CopyCutsAndJoints = true,
         SubstituteDataInStorages = true,
         CopySubregions = true,
         MoveStorages = true,
         CopyTopoToolsStorages = true,
         CopyExcavations = true
      };
   }


   /// <summary>
   /// По умолчанию для выбранных топоинструментариев
   /// </summary>
   internal static CopySettings GetDefaultTopoToolsCopySettings(
      TopoElemType destinationTopoElemType
   ) {
      var res = GetFullCopySettings();
      // Computed values and values that depend on the host, such as area, volume, length,
      // perimeter and thickness, are skipped when the target is not a Toposolid. When the target
      // is a Toposolid, all parameters are copied.
      res.ParametersNotToCopy = destinationTopoElemType.Equals(TopoElemType.Toposolid)
         ? new List<BuiltInParameter>()
         : [BuiltInParameter.HOST_AREA_COMPUTED, BuiltInParameter.HOST_VOLUME_COMPUTED,
         BuiltInParameter.CURVE_ELEM_LENGTH, BuiltInParameter.HOST_PERIMETER_COMPUTED,
         BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM,
         BuiltInParameter.ROOM_VOLUME];

      // The coordinate system, external points and curves storages are always excluded, whatever
      // the target type. Each is resolved from the main container, so that container must be ready
      // before this is called.
      res.StoragesNotToCopy = new List<Guid> {
         IoCContainer.ResolveMain<ITopographyCoordinateSystemStorage>().Guid,
         IoCContainer.ResolveMain<IToposolidCoordinateSystemStorage>().Guid,
         IoCContainer.ResolveMain<IExternalPointsStorage>().Guid,
         IoCContainer.ResolveMain<ICurvesStorage>().Guid
      };

      return res;
   }
}
