/*
 * Replaces a topography surface of the grid-on-surface type with a fresh surface built from its
 * de-duplicated points, and returns the new element in place of the old one. Rebuild wraps every
 * Revit change in one transaction. Inside it, MainRebuilding creates the clone, copies parameters
 * onto it, moves override settings to the new id, recreates dependent elements and deletes the
 * original. The new surface then gets its interface settings, and override settings are restored.
 * The _topo and _doc fields are set per call by InitVariables, so one instance handles one rebuild
 * at a time.
 */
#region Usings
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.OverrideSettingsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ParametersCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoDependentElementsRecreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
#endregion

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SplitTopoRebuilderNS
{
    internal class SplitTopoRebuilder : ISplitTopoRebuilder
    {
        private readonly IParametersCopier _parametersCopier;
        private readonly ITopoDependentElementsRecreator _topoDependentElementsRecreator;
        private readonly IOverrideSettingsManager _overrideSettingsManager;
        private readonly IInterfaceManager _interfaceManager;
        private readonly IRTreeXYZComparer _rTreeXyzComparer;

        private TopographySurface _topo;
        private Document _doc;

        public SplitTopoRebuilder(
            IParametersCopier parametersCopier,
            ITopoDependentElementsRecreator topoDependentElementsRecreator,
            IOverrideSettingsManager overrideSettingsManager,
            IInterfaceManager interfaceManager, 
            IRTreeXYZComparer rTreeXyzComparer
            )
        {
            _parametersCopier = parametersCopier;
            _topoDependentElementsRecreator = topoDependentElementsRecreator;
            _overrideSettingsManager = overrideSettingsManager;
            _interfaceManager = interfaceManager;
            _rTreeXyzComparer = rTreeXyzComparer;
        }

        public ITopoElement Rebuild(ITopoElement topoElem)
        {
            // Any other element type is returned unchanged, and no transaction is opened for it.
            if (!topoElem.Type.Equals(TopoElemType.TopoGridOnSurface))
            {
                return topoElem;
            }
            
            // The element must be a TopographySurface; otherwise the cast yields null and
            // InitVariables fails when it reads Document.
            TopographySurface initialTopographySurface = topoElem.Document.GetElement(topoElem.Id) as TopographySurface;

            // Must run before MainRebuilding, which reads _topo and _doc.
            InitVariables(initialTopographySurface);

            ITopoElement res;
            using Transaction trans = new(_doc);
            trans.Start("Rebuild topo for spot elevations!");
            TopographySurfaceElement topographySurfaceElement =
                new(_doc, MainRebuilding());
            SetIniTopoSettings(topographySurfaceElement);
            res = topographySurfaceElement;
            
            // Runs after MainRebuilding has put the clone's id into the override dictionary.
            ReturnOverrideSettings();
            trans.Commit();
            return res;
        }

        private void SetIniTopoSettings(TopographySurfaceElement topographySurfaceElement)
        {
            _interfaceManager.SetIniTopoSettings(topographySurfaceElement.Id);
        }

        private void ReturnOverrideSettings()
        {
            _overrideSettingsManager
                .RestoreOverrideSettings();
        }

        private TopographySurface MainRebuilding()
        {
            var points = _topo.GetPoints();
            
            // Coincident points are removed through the R-tree comparer before the new surface is
            // built from them.
            var differentPoints = _rTreeXyzComparer.InitialiseAndDistinct(points, 6, true);

            TopographySurface clonedTopo = TopographySurface.Create(_doc, differentPoints);

            // Parameters are copied while the original surface still exists.
            _parametersCopier.Copy(clonedTopo, _topo);
            
            // The id swap happens before deletion, so override settings keyed by the old id carry
            // over to the clone.
            _overrideSettingsManager.SubstituteInOverrideSettingsDictionary(_topo.Id, clonedTopo.Id);

            // Dependent elements are read from the original, so this must come before the delete
            // below.
            RecreateDependedElements(clonedTopo, _topo);
            
            // The original is removed only after everything has been moved off it.
            _doc.Delete(_topo.Id);

            return clonedTopo;
        }

        private void RecreateDependedElements(TopographySurface clonedTopo, TopographySurface topo)
        {
            _topoDependentElementsRecreator
                .Recreate(clonedTopo, topo);
        }
        
        private void InitVariables(TopographySurface topo)
        {
            _topo = topo;
            _doc = topo.Document;
        }
    }
}
