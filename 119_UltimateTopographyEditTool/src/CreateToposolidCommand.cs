using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
///     Строит элементы поверхности по набору указанных точек
/// </summary>
internal sealed class CreateToposolidCommand : IToolShutdown
{
      private readonly IPointListProvider _pointListProvider;
      private readonly IJunctionBuilder _junctionBuilder;
      private readonly IFaceCollector _faceCollector;
      private readonly IOptionsHolder _optionsHolder;
      private UIDocument _uiDocument;
      private Document _document;

      public CreateToposolidCommand(IPointListProvider pointListProvider, IJunctionBuilder junctionBuilder,
            IFaceCollector faceCollector, IOptionsHolder optionsHolder)
      {
            _pointListProvider = pointListProvider;
            _junctionBuilder = junctionBuilder;
            _faceCollector = faceCollector;
            _optionsHolder = optionsHolder;
      }

      public void ShutdownTool(UIApplication uiApplication)
      {
            CacheDocument(uiApplication);
            var points = GetPoints(uiApplication);
            // Settings are reset before the point count is checked, so they are reset even when
            // nothing is built.
            ResetSettings();
            if (!HasEnoughPoints(points))
            {
                  // Options are reset on both paths, whether or not elements are built.
                  _optionsHolder.ResetOptions();
                  return;
            }

            var commands = BuildCommands(points);
            SaveCommands(commands);
            _optionsHolder.ResetOptions();
      }

      private void CacheDocument(UIApplication uiApplication)
      {
            _uiDocument = uiApplication.ActiveUIDocument;
            _document = uiApplication.ActiveUIDocument.Document;
      }

      private void ResetSettings()
      {
            ServiceContainer.GetSettings().Reset();
      }

      private bool HasEnoughPoints(IList<XYZ> points)
      {
            // At least three points are required; null or fewer points build nothing.
            return points != null && points.Count > 2;
      }

      private IList<XYZ> GetPoints(UIApplication uiApplication)
      {
            return _pointListProvider.GetPointList(uiApplication);
      }

      private IList<IEditCommand> BuildCommands(IList<XYZ> points)
      {
            return _junctionBuilder.BuildJunctions(_uiDocument, points);
      }

      private void SaveCommands(IList<IEditCommand> commands)
      {
            using (var transaction = new Transaction(_document))
            {
                  transaction.Start(StringResolver.Lookup2(-1193609870));
                  // The built commands replace the collector's command list in one committed
                  // transaction.
                  _faceCollector.SetCommands(commands);
                  transaction.Commit();
            }
      }
}
