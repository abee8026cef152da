/*
 * Static helpers that resize a planting family's plan symbol and tie the sizes of its nested
 * graphic families to one family parameter, working through the Revit API. SetPlanSymbolSizes
 * opens the family for editing, makes sure the two size parameters exist, and picks one branch
 * from the added graphics: 3D round, else 3D low, else 2D. The chosen branch computes a metric
 * diameter, writes the plan size, sets a formula on the type-size parameter and associates the
 * nested families' annotation diameter with it, then loads the family back into the project. Every
 * change runs in its own short transaction on the family document. SetHeightInsideFamily and
 * SetHeightInsideFilledRegion push a diameter value into one nested family and reload it into its
 * parent. Граница measures every type of a family with a temporary instance inside a transaction
 * group that is always rolled back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using clOldConnector = CheckMulti.clOldConnector;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView;
using PlantingFamilyManager.Entities;

namespace PlantingFamilyManager.Main
{

    /// <summary>
    /// Класс для установки размера плана цветника
    /// </summary>
	public static class FamilyPlanSizeBL
    {
    /// <summary>
    /// Установить размер обозначения плана в семействе и связать с ним размеры вложенных графических семейств
    /// </summary>
    /// <returns>Текст ошибки или пустая строка</returns>	
    public static string SetPlanSymbolSizes(Document doc, ElementId symbolId, EnvPlantingFamilySymbol selectedFamilySymbol, ModifyGraphRepresentationViewModel modifyGraphRepresentationViewModel, List<EnvAddedGraphics> addedGraphicsFamilies, EnvPlantingParameter symbolSizeParameter)
    {
      // The view model's size is the default, and a supplied size parameter overrides it; a size
      // of 0 later means the plan size parameter is left untouched.
      double size = modifyGraphRepresentationViewModel.PlanSymbolSize;
      if (symbolSizeParameter != null) size = symbolSizeParameter.DoubleValue;
      // Graphics are recognised only by comparing each added graphic's Name with an enum member's
      // name, so a renamed graphic matches nothing.
      bool is3DLow = addedGraphicsFamilies.Any(
          addedGraphics => addedGraphics.Name ==
              Enum.GetName(typeof(FamilyPlantingFilledElements), FamilyPlantingFilledElements.Communities3DLow));
      // The family is edited only when a 3D round, 3D high or 3D low graphic was added; otherwise
      // nothing is changed and an empty string is returned.
      bool isRequired = addedGraphicsFamilies.Any(
          addedGraphics => addedGraphics.Name == Enum.GetName(typeof(FamilyPlantingFilledElements),
              FamilyPlantingFilledElements.Communities3DRound)) ||
            addedGraphicsFamilies.Any(
                addedGraphics => addedGraphics.Name == Enum.GetName(typeof(FamilyPlantingFilledElements),
                    FamilyPlantingFilledElements.Communities3DHigh)) ||
            is3DLow;
      // Stays empty unless assigning a formula throws; only the last such failure is kept and
      // returned.
      string wrongResult = string.Empty;
      if (isRequired)
      {
        // If the id does not resolve to a FamilySymbol, the method returns the empty string
        // without touching anything.
        var familySymbol = doc.GetElement(symbolId) as FamilySymbol;
        if (familySymbol != null)
        {
          // Редактирование семейства
          Document familyDocument = doc.EditFamily(familySymbol.Family);
          using (Transaction transaction = new Transaction(familyDocument))
          {
            transaction.Start(Plugin.CreateNewParametersStr);
            bool isNewParameterWasCreated = false;
            // В одном из семейств для графов внутри семейства есть параметр Группировка параметров Единицы 
            // для параметра Высота графа (компонента), из-за чего остальные параметры, относящиеся к
            // параметрам высоты не позволяют создать параметры. Для этого переносим параметр Размер обозначения плана
            // в группу Геометрия.
            FamilyParameter sizeParameter = familyDocument.FamilyManager.get_Parameter(Plantspecification.SizeSymbolPlanParameterLabel);
            // A missing plan size parameter is created as a type length parameter in the Geometry
            // group, and the flag records it so every type can be given a value afterwards.
            if (sizeParameter == null)
            {
              isNewParameterWasCreated = true;
              sizeParameter = familyDocument.FamilyManager.AddParameter(Plantspecification.SizeSymbolPlanParameterLabel,
                    BuiltInParameterGroup.PG_GEOMETRY, ParameterType.Length, isInstance: false);
            }
            else if (!sizeParameter.Definition.ParameterGroup.Equals(BuiltInParameterGroup.PG_GEOMETRY))
            {
              if (sizeParameter.Definition is InternalDefinition intDef)
              {
                intDef.ParameterGroup = BuiltInParameterGroup.PG_GEOMETRY;
              }
            }
            // Создаём параметр связанный с параметром типоразмера
            FamilyParameter typeSizeParameter = familyDocument.FamilyManager.get_Parameter(Plantspecification.TypeSizeParameterLabel);
            if (typeSizeParameter == null)
            {
              // The type-size parameter is created without a specific group; it is the parameter
              // that later receives the formula and the nested associations.
              typeSizeParameter = familyDocument.FamilyManager.AddParameter(Plantspecification.TypeSizeParameterLabel,
                    BuiltInParameterGroup.INVALID, ParameterType.Length, isInstance: false);
            }
            // The transaction must be committed before SetHeightInTypes runs, because that method
            // starts its own transactions on the same document.
            transaction.Commit();
            if (isNewParameterWasCreated)
            {
              // Filling the types is needed only for a freshly created parameter in a family with
              // several types; with one type it is skipped.
              if (familyDocument.FamilyManager.Types.Size > 1)
              {
                SetHeightInTypes(familyDocument, sizeParameter);
              }
            }
          }
          using (Transaction typeTransaction = new Transaction(familyDocument))
          {
            typeTransaction.Start(Plugin.SetTypeValueStr);
            // Если типов больше, чем один, сбрасываем текущие параметры на один из типов, потому что иначе  
            // выдаётся предупреждение при установке значении этого параметра. 
            if (familyDocument.FamilyManager.Types.Size > 1)
            {
              // The condition accepts every type, so this simply makes the first family type
              // current, or null if the collection is somehow empty.
              familyDocument.FamilyManager.CurrentType =
                  familyDocument.FamilyManager.Types.Cast<FamilyType>().Where(type => true).FirstOrDefault();
            }
            typeTransaction.Commit();
          }
          // Связываем размеры вложенных графических семейств с параметром типоразмера
          if (addedGraphicsFamilies.Any(
                addedGraphics => addedGraphics.Name == Enum.GetName(typeof(FamilyPlantingFilledElements),
                    FamilyPlantingFilledElements.Communities3DRound)))
          {
            // Перебираем вложенные семейства
            var allRelatedFilesCollector = new FilteredElementCollector(familyDocument).OfClass(typeof(Family)).Where(element =>
                Enum.GetName(typeof(FamilyPlantingFilledElements), FamilyPlantingFilledElements.Communities3DRound) == element.Name);
            // Only the nested Communities3DRound family is treated as a source. The size, formula and
            // association are taken from it.
            foreach (var element in allRelatedFilesCollector)
            {
              // The collector already filters by Family, so this cast succeeds for each element
              // and the null check is only defensive.
              var relatedFamily = element as Family;
              if (relatedFamily != null)
              {
                clOldConnector connector = new clOldConnector(familyDocument);
                EnvBoundingBox boundingBox = new EnvBoundingBox(relatedFamily, BBMode.Mode2D);
                // The 2D extent of the nested round family is converted by the connector before it
                // is written into the formula text, so the formula holds the converted number, not
                // the internal value.
                double diameterMetric = boundingBox.DifferXY;
                diameterMetric = connector.ConvertFromInternalUnits(familyDocument, diameterMetric);
                // Устанавливаем размер обозначения плана
                var heightParameter = familyDocument.FamilyManager.get_Parameter(Plantspecification.SizeSymbolPlanParameterLabel);
                if (heightParameter != null)
                {
                  // A zero size skips the write, leaving whatever value the parameter already had.
                  if (size != 0)
                  {
                    using (Transaction transaction = new Transaction(familyDocument))
                    {
                      transaction.Start(Plugin.SetSizeSymbolStr);
                      familyDocument.FamilyManager.Set(heightParameter, size);
                      transaction.Commit();
                    }
                  }
                }
                var diameterParameter = familyDocument.FamilyManager.get_Parameter(Plantspecification.TypeSizeParameterLabel);
                // The parent family's own annotation diameter parameter is read only for its
                // definition name, which the formula below uses as its divisor.
                var builtInDiameterMetricParameter = familyDocument.FamilyManager.get_Parameter(BuiltInParameter.RBS_ANNOTATION_DIAMETER_PARAM);
                var diameterName = builtInDiameterMetricParameter.Definition.Name;
                if (diameterParameter != null && diameterParameter.CanAssignFormula)
                {
                  try
                  {
                    using (Transaction transaction = new Transaction(familyDocument))
                    {
                      transaction.Start(Plugin.SetFormulaStr);
                      // Добавляем связанный параметр как формулу - половину диаметра
                      string formula = $"{diameterMetric.ToString().Replace(',', '.')}/{diameterName}";
                      familyDocument.FamilyManager.SetFormula(diameterParameter, formula);
                      transaction.Commit();
                    }
                  }
                  catch (Exception)
                  {
                    // A rejected formula is reported through the returned text; execution
                    // continues, so the associations below are still made.
                    wrongResult = Plugin.HeightNameError;
                  }
                }
                // Only the nested family's first type is used, and its annotation diameter
                // parameter is bound to the type-size parameter so the nested symbol follows it.
                var type = familyDocument.GetElement(relatedFamily.GetFamilySymbolIds().First()) as FamilySymbol;
                // Делаем зависимыми размер обозначения плана семейства от типоразмера родительского семейства
                var builtInParameterDiameterMetric = type.get_Parameter(BuiltInParameter.RBS_ANNOTATION_DIAMETER_PARAM);
                if (builtInParameterDiameterMetric != null && diameterParameter != null)
                {
                  using (Transaction transaction = new Transaction(familyDocument))
                  {
                    transaction.Start(Plugin.ParameterConnectStr);
                    familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter(builtInParameterDiameterMetric,
                        diameterParameter);
                    transaction.Commit();
                  }
                }
                // When a 3D hatch graphic was added as well, the first nested family with that
                // name is bound to the same type-size parameter, so both graphics resize together.
                bool isHatch = addedGraphicsFamilies.Any(
                            addedGraphics => addedGraphics.Name == Enum.GetName(typeof(FamilyPlantingFilledElements),
                                FamilyPlantingFilledElements.Communities3DHatch));
                if (isHatch)
                {
                  var filters3DZ = new FilteredElementCollector(familyDocument).OfClass(typeof(Family));
                  var filtered3DZ = filters3DZ.Where(element3DZ => (Enum.GetName(typeof(FamilyPlantingFilledElements),
                              FamilyPlantingFilledElements.Communities3DHatch) == element3DZ.Name));
                  var family3DZ = filtered3DZ.FirstOrDefault() as Family;
                  if (family3DZ != null)
                  {
                    var type3DZ = familyDocument.GetElement(
                        family3DZ.GetFamilySymbolIds().First()) as FamilySymbol;
                    var builtInParameterDiameterMetric3DZ = type3DZ.get_Parameter(BuiltInParameter.RBS_ANNOTATION_DIAMETER_PARAM);
                    if (builtInParameterDiameterMetric3DZ != null && diameterParameter != null)
                    {
                      using (Transaction transaction = new Transaction(familyDocument))
                      {
                        transaction.Start(Plugin.ParameterConnectStr);
                        familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter(builtInParameterDiameterMetric3DZ,
                            diameterParameter);
                        transaction.Commit();
                      }
                    }
                  }
                }
              }
            }
          }
          else if (is3DLow)
          {
            // Names of both 3D low and 3D high graphics are gathered, because in this branch
            // either kind may be present and all of them must follow the type size.
            IEnumerable<string> familyNames = addedGraphicsFamilies
                .Where(addedGraphics =>
                    addedGraphics.Name == Enum.GetName(typeof(FamilyPlantingFilledElements), FamilyPlantingFilledElements.Communities3DLow) ||
                    addedGraphics.Name == Enum.GetName(typeof(FamilyPlantingFilledElements), FamilyPlantingFilledElements.Communities3DHigh))
                .Select(addedGraphics => addedGraphics.Name);
            if (familyNames != null)
            {
              // Nested families are matched by exact name against the gathered list; if none are
              // found in the family document, this branch changes nothing.
              List<Family> families3D = new FilteredElementCollector(familyDocument).OfClass(typeof(Family)).Cast<Family>()
                  .Where(family => familyNames.Contains(family.Name)).ToList();
              if (families3D.Any())
              {
                clOldConnector connector = new clOldConnector(familyDocument);
                // This bounding box is built from the whole list of matched families, so the
                // diameter comes from all of them together rather than from one.
                EnvBoundingBox boundingBox = new EnvBoundingBox(families3D);
                double diameterMetric = boundingBox.DifferXY;
                diameterMetric = connector.ConvertFromInternalUnits(familyDocument, diameterMetric);
                // Устанавливаем размер обозначения плана
                var heightParameter = familyDocument.FamilyManager.get_Parameter(Plantspecification.SizeSymbolPlanParameterLabel);
                if (heightParameter != null)
                {
                  if (size != 0)
                  {
                    using (Transaction transaction = new Transaction(familyDocument))
                    {
                      transaction.Start(Plugin.SetSizeSymbolStr);
                      familyDocument.FamilyManager.Set(heightParameter, size);
                      transaction.Commit();
                    }
                  }
                }
                var diameterParameter = familyDocument.FamilyManager.get_Parameter(Plantspecification.TypeSizeParameterLabel);
                var builtInDiameterMetricParameter = familyDocument.FamilyManager.get_Parameter(BuiltInParameter.RBS_ANNOTATION_DIAMETER_PARAM);
                var diameterName = builtInDiameterMetricParameter.Definition.Name;
                if (diameterParameter != null && diameterParameter.CanAssignFormula)
                {
                  try
                  {
                    using (Transaction transaction = new Transaction(familyDocument))
                    {
                      transaction.Start(Plugin.SetFormulaStr);
                      // Добавляем связанный параметр как формулу - половину диаметра
                      string formula = $"{diameterMetric.ToString().Replace(',', '.')}/{diameterName}";
                      familyDocument.FamilyManager.SetFormula(diameterParameter, formula);
                      transaction.Commit();
                    }
                  }
                  catch (Exception)
                  {
                    wrongResult = Plugin.HeightNameError;
                  }
                }
                // Each matched 3D family's first type is bound separately, one transaction per
                // family, so a family lacking the diameter parameter is simply skipped.
                foreach (var family3D in families3D)
                {
                  var fType = familyDocument.GetElement(
                        family3D.GetFamilySymbolIds().First()) as FamilySymbol;
                  var builtInParameterDiameter3D = fType.get_Parameter(BuiltInParameter.RBS_ANNOTATION_DIAMETER_PARAM);
                  if (builtInParameterDiameter3D != null && diameterParameter != null)
                  {
                    using (Transaction transaction = new Transaction(familyDocument))
                    {
                      transaction.Start(Plugin.ParameterConnectStr);
                      familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter(builtInParameterDiameter3D,
                          diameterParameter);
                      transaction.Commit();
                    }
                  }
                }
                bool is3DRound = addedGraphicsFamilies.Any(
                    addedGraphics => addedGraphics.Name == Enum.GetName(typeof(FamilyPlantingFilledElements),
                     FamilyPlantingFilledElements.Communities3DRound));
                if (is3DRound)
                {
                  var filters3DR = new FilteredElementCollector(familyDocument).OfClass(typeof(Family));
                  var filtered3DR = filters3DR.Where(element => (Enum.GetName(typeof(FamilyPlantingFilledElements),
                       FamilyPlantingFilledElements.Communities3DRound) == element.Name));
                  var family3DR = filtered3DR.FirstOrDefault() as Family;
                  if (family3DR != null)
                  {
                    var type3DR = familyDocument.GetElement(
                        family3DR.GetFamilySymbolIds().First()) as FamilySymbol;
                    var builtInParameterDiameterMetric3DR = type3DR.get_Parameter(BuiltInParameter.RBS_ANNOTATION_DIAMETER_PARAM);
                    if (builtInParameterDiameterMetric3DR != null && diameterParameter != null)
                    {
                      using (Transaction transaction = new Transaction(familyDocument))
                      {
                        transaction.Start(Plugin.ParameterConnectStr);
                        familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter(builtInParameterDiameterMetric3DR,
                            diameterParameter);
                        transaction.Commit();
                      }
                    }
                  }
                }
              }
            }
          }
          else
          {
            // The 2D round photo or 2D round graphic decides whether this branch does anything;
            // with neither, the family is reloaded unchanged apart from the parameters and current
            // type set above.
            bool is2D = addedGraphicsFamilies.Any(
                addedGraphics =>
                    addedGraphics.Name == Enum.GetName(typeof(FamilyPlantingUnfilledElements), FamilyPlantingUnfilledElements.Communities2DRoundPhoto) ||
                    addedGraphics.Name == Enum.GetName(typeof(FamilyPlantingUnfilledElements), FamilyPlantingUnfilledElements.Communities2DRound));
            if (is2D)
            {
              var filters2D = new FilteredElementCollector(familyDocument).OfClass(typeof(Family));
              var filtered2D = filters2D.Where(element => (
                          Enum.GetName(typeof(FamilyPlantingUnfilledElements), FamilyPlantingUnfilledElements.Communities2DRoundPhoto) == element.Name ||
                          Enum.GetName(typeof(FamilyPlantingUnfilledElements), FamilyPlantingUnfilledElements.Communities2DRound) == element.Name));
              // The first nested family whose name matches either 2D name is used, whichever of
              // the two it is.
              var family2D = filtered2D.FirstOrDefault() as Family;
              if (family2D != null)
              {
                // The fallback value is used as-is unless a nested 3D round family provides a
                // non-zero 3D extent to replace it.
                var alternateSizeMetric = 3.28;
                bool isRound = addedGraphicsFamilies.Any(
                         addedGraphics => addedGraphics.Name == Enum.GetName(typeof(FamilyPlantingUnfilledElements),
                             FamilyPlantingUnfilledElements.Communities2DRound));
                // The 3D extent is looked up only for the plain 2D round graphic; for the photo
                // variant the fallback always applies.
                if (isRound)
                {
                  var filters3DR = new FilteredElementCollector(familyDocument).OfClass(typeof(Family));
                  var filtered3DR = filters3DR.Where(element => (Enum.GetName(typeof(FamilyPlantingFilledElements),
                               FamilyPlantingFilledElements.Communities3DRound) == element.Name));
                  var family3DR = filtered3DR.FirstOrDefault() as Family;
                  if (family3DR != null)
                  {
                    var boundingBox3D = new EnvBoundingBox(family3DR, BBMode.Mode3D);
                    if (boundingBox3D.DifferXY != 0) alternateSizeMetric = boundingBox3D.DifferXY;
                  }
                }

                clOldConnector connector = new clOldConnector(familyDocument);
                // As in the 3D branches, the value is converted before it goes into the formula,
                // whether it came from the 3D extent or from the fallback.
                var diameterMetric = connector.ConvertFromInternalUnits(familyDocument, alternateSizeMetric); //либо 3D размер либо 3.28
                // Устанавливаем размер обозначения плана
                var heightParameter = familyDocument.FamilyManager.get_Parameter(Plantspecification.SizeSymbolPlanParameterLabel);
                if (heightParameter != null)
                {
                  if (size != 0)
                  {
                    using (Transaction transaction = new Transaction(familyDocument))
                    {
                      transaction.Start(Plugin.SetSizeSymbolStr);
                      familyDocument.FamilyManager.Set(heightParameter, size);
                      transaction.Commit();
                    }
                  }
                }
                var diameterParameter = familyDocument.FamilyManager.get_Parameter(Plantspecification.TypeSizeParameterLabel);
                var builtInDiameterMetricParameter = familyDocument.FamilyManager.get_Parameter(BuiltInParameter.RBS_ANNOTATION_DIAMETER_PARAM);
                var diameterName = builtInDiameterMetricParameter.Definition.Name;
                if (diameterParameter != null && diameterParameter.CanAssignFormula)
                {
                  try
                  {
                    using (Transaction transaction = new Transaction(familyDocument))
                    {
                      transaction.Start(Plugin.SetFormulaStr);
                      // Добавляем связанный параметр как формулу - половину диаметра
                      string formula = $"{diameterMetric.ToString().Replace(',', '.')}/{diameterName}";
                      familyDocument.FamilyManager.SetFormula(diameterParameter, formula);
                      transaction.Commit();
                    }
                  }
                  catch (Exception)
                  {
                    wrongResult = Plugin.HeightNameError;
                  }
                }
                // The nested 2D family's first type is bound to the type-size parameter so its
                // annotation diameter follows the parent's type size.
                var type = familyDocument.GetElement(
                      family2D.GetFamilySymbolIds().First()) as FamilySymbol;
                // Делаем зависимыми размер обозначения плана семейства от типоразмера родительского семейства
                var builtInParameterDiameterMetric = type.get_Parameter(BuiltInParameter.RBS_ANNOTATION_DIAMETER_PARAM);
                if (builtInParameterDiameterMetric != null && diameterParameter != null)
                {
                  using (Transaction transaction = new Transaction(familyDocument))
                  {
                    transaction.Start(Plugin.ParameterConnectStr);
                    familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter(builtInParameterDiameterMetric,
                        diameterParameter);
                    transaction.Commit();
                  }
                }
              }
            }
          }

          Family loadedFamily = null;
          try
          {
            // The edited family is loaded back into the project with the given load options, then
            // its document is closed without saving, since the project now holds the changes.
            loadedFamily = familyDocument.LoadFamily(doc, new FamilyLoadOption());
            familyDocument.Close(saveModified: false);
          }
          catch (Exception)
          {
            // ignored
          }

          if (loadedFamily != null)
          {
            // A UIDocument is wrapped around the project only to refresh its active view, so the
            // resized symbols show at once.
            var uidoc = new UIDocument(doc);
            uidoc.RefreshActiveView();
          }
        }
      }

      return wrongResult;
    }
    /// <summary>
    /// Установить значение параметра размера во всех типах семейства
    /// </summary>
    /// <param name="familyDocument">Документ семейства</param>
    /// <param name="sizeParameter">Параметр размера обозначения плана</param>
    private static void SetHeightInTypes(Document familyDocument, FamilyParameter sizeParameter)
    {
      // FamilyManager.Set writes to the current type, so each type is made current first and then
      // given the value; for three types this runs six transactions and leaves the last type
      // current.
      foreach (FamilyType type in familyDocument.FamilyManager.Types)
      {
        var transaction = new Transaction(familyDocument);
        try
        {
          transaction.Start(Plugin.SetTypeValueStr);
          familyDocument.FamilyManager.CurrentType = type;
          transaction.Commit();
        }
        finally
        {
          transaction.Dispose();
        }
        var transaction2 = new Transaction(familyDocument);
        try
        {
          transaction2.Start(Plugin.SetTypeValueStr);
          // The value is written as a raw internal length and is the same for every type.
          familyDocument.FamilyManager.Set(sizeParameter, 3.28);
          transaction2.Commit();
        }
        finally
        {
          transaction2.Dispose();
        }
      }
    }

    /// <summary>
    /// Установить высоту внутри семейства
    /// </summary>
    public static void SetHeightInsideFamily(Document familyDocument, Family geometryFamily, double mainRegionSize)
    {
      // The nested family is opened as its own document, changed there and loaded back into
      // familyDocument, which must therefore itself be an editable family document.
      Document treeDocument = familyDocument.EditFamily(geometryFamily);
      using (Transaction transaction = new Transaction(treeDocument))
      {
        transaction.Start(Plugin.SetHeightRegionStr);
        FamilyParameter existingSizeParameter =
            treeDocument.FamilyManager.get_Parameter(BuiltInParameter.RBS_ANNOTATION_DIAMETER_PARAM);
        if (existingSizeParameter != null)
        {
          // mainRegionSize is written directly as an internal value; if the nested family has no
          // annotation diameter parameter, the transaction commits with no change.
          treeDocument.FamilyManager.Set(existingSizeParameter, mainRegionSize);
        }
        transaction.Commit();
      }
      // Loading into the parent replaces its copy of the nested family; the nested document is
      // then closed without saving because the parent now holds the change.
      treeDocument.LoadFamily(familyDocument, new FamilyLoadOption());
      treeDocument.Close(saveModified: false);
    }

    /// <summary>
    /// Установить высоту внутри регионов заливки
    /// </summary>
    public static void SetHeightInsideFilledRegion(Document familyDocument, Family filledRegionFamily, Family existing2DFamily)
    {
      // FirstOrDefault yields null when the 2D family has no types, and the method then does
      // nothing.
      var elementId = existing2DFamily.GetFamilySymbolIds().FirstOrDefault();
      if (elementId != null)
      {
        var element = familyDocument.GetElement(elementId);
        if (element != null)
        {
          var type = element as FamilySymbol;
          if (type != null)
          {
            // The value is read from the existing 2D family's first type in the parent document,
            // so the filled region family ends up with the same diameter in internal units.
            var existingHeight = 0.0;
            var existingSizeParameter = type.get_Parameter(BuiltInParameter.RBS_ANNOTATION_DIAMETER_PARAM);
            if (existingSizeParameter != null)
            {
              existingHeight = existingSizeParameter.AsDouble();
              // The filled region family is opened only when a diameter to copy was found, which
              // avoids opening and reloading it for nothing.
              Document treeDocument = familyDocument.EditFamily(filledRegionFamily);
              using (Transaction transaction = new Transaction(treeDocument))
              {
                transaction.Start(Plugin.SetHeightRegionStr);
                FamilyParameter existingSizeParameterCopy =
                      treeDocument.FamilyManager.get_Parameter(BuiltInParameter.RBS_ANNOTATION_DIAMETER_PARAM);
                // If the filled region family lacks its own diameter parameter, the edit commits
                // empty but the family is still reloaded into the parent.
                if (existingSizeParameterCopy != null)
                {
                  treeDocument.FamilyManager.Set(existingSizeParameterCopy, existingHeight);
                }
                transaction.Commit();
              }
              treeDocument.LoadFamily(familyDocument, new FamilyLoadOption());
              treeDocument.Close(saveModified: false);
            }
          }
        }
      }
    }

    /// <summary>
    /// Проверить, превышает ли наибольший габарит типоразмеров семейства заданный размер
    /// </summary>
    /// <param name="doc">Документ</param>
    /// <param name="familySymbolElementId">Идентификатор типоразмера семейства</param>
    /// <param name="alternateSizeMetric">Заданный размер</param>
    /// <returns>true, если габарит больше заданного размера</returns>
    internal static bool Граница(Document doc, ElementId familySymbolElementId, double alternateSizeMetric)
    {
      FamilyInstance beam;
      BoundingBoxXYZ boundingBox;
      // The result starts at the given size, so a family whose instance cannot be placed or
      // measured reports false.
      double maxAlternateSize = alternateSizeMetric;
      // Для опции реверта транзакции создаём транзакционную группу
      using (TransactionGroup transactionGroup = new TransactionGroup(doc))
      {
        // The group gathers the placement and type changes so that one rollback at the end leaves
        // the project as it was.
        transactionGroup.Start(Plugin.CheckBoundsStr);
        FamilySymbol familySymbol = doc.GetElement(familySymbolElementId) as FamilySymbol;
        beam = null;
        try
        {
          using (Transaction transaction = new Transaction(doc))
          {
            transaction.Start(Plugin.PlaceFamilyStr);
            // A temporary instance is placed at the origin; if placement throws, the error is
            // swallowed and no types are measured.
            beam = doc.Create.NewFamilyInstance(XYZ.Zero, familySymbol, StructuralType.NonStructural);
            transaction.Commit();
          }
        }
        catch (Exception)
        {
        }
        if (beam != null)
        {
          // All types of the placed instance's family are measured, not only the one passed in.
          var allSizes = beam.Symbol.Family.GetFamilySymbolIds();
          foreach (var symbolId in allSizes)
          {
            using (Transaction transaction = new Transaction(doc))
            {
              transaction.Start(Plugin.SetSymbolStr);
              // Each type change is committed before the bounding box is read, so the box reflects
              // the newly assigned type.
              beam.ChangeTypeId(symbolId);
              transaction.Commit();
            }
            // A null view asks for the model bounding box; types without one are skipped and do
            // not affect the maximum.
            boundingBox = beam.get_BoundingBox(null);
            if (boundingBox != null)
            {
              var dx = boundingBox.Max.X - boundingBox.Min.X;
              var dy = boundingBox.Max.Y - boundingBox.Min.Y;
              // Only the larger of the X and Y extents counts, so the largest plan extent over all
              // types is kept.
              maxAlternateSize = Math.Max(maxAlternateSize, Math.Max(dx, dy));
            }
          }
        }
        // Отменяем транзакцию
        transactionGroup.RollBack();
      }
      // The tolerance stops tiny differences from counting; for example, a given size of 3.28 and
      // a largest extent of 3.30 differ by 0.02, which is above it, so the result is true.
      return maxAlternateSize - alternateSizeMetric > 0.016404;
    }
  }
}
