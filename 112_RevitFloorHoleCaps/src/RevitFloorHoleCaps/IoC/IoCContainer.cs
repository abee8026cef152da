/*
 * Holds one Unity container, created lazily on the first resolve, that maps each service interface
 * or base class to its implementation. Callers reach it through ResolveMain or ApplicationFacade,
 * and all registrations finish inside the private constructor before any resolve can run. Most
 * mappings are transient, giving a new instance per resolve, while four are kept as single
 * instances for the container's life.
 */
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities;
using RevitFloorHoleCaps.Entities.Transactions;
using RevitFloorHoleCaps.Entities.TessellatorToLinesNS;
using RevitFloorHoleCaps.Entities.Selection;
using RevitFloorHoleCaps.Entities.Sketches;
using RevitFloorHoleCaps.Entities.ShapeByTopoFloorAligner;
using RevitFloorHoleCaps.Entities.CurveLoopMatcherNS;
using RevitFloorHoleCaps.Entities.Interface;
using RevitFloorHoleCaps.Entities.FloorCreatorNS;
using RevitFloorHoleCaps.Entities.CurveSimplifierNS;
using RevitFloorHoleCaps.Entities.ExtensibleStorage.SettingsStorage;
using RevitFloorHoleCaps.Entities.Geometry;
using RevitFloorHoleCaps.Entities.Holes.Profiles;
using RevitFloorHoleCaps.Entities.Holes.Vertices;
using RevitFloorHoleCaps.Entities.Holes.Visualization;
using RevitFloorHoleCaps.Entities.Holes;
using RevitFloorHoleCaps.Services;
using RevitFloorHoleCaps.Entities.XYZComparerNS;

namespace RevitFloorHoleCaps.IoC
{
    public class IoCContainer
    {
        private readonly IUnityContainer unityContainer;
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode runs the constructor once, even if the
        /// first uses race.
        /// </summary>
        private static readonly Lazy<IoCContainer> lazy = new Lazy<IoCContainer>(() => new IoCContainer());
        /// <summary>
        /// Private, so the lazy field is the only way to obtain an instance.
        /// </summary>
        private IoCContainer()
        {
            unityContainer = new UnityContainer();
            RegisterUnityIoC();
        }

        /// <summary>
        /// Unity builds the requested type together with its constructor dependencies; for example,
        /// RevitFloorSketchFactory receives a PointInPolygon through the IPointInPolygon mapping.
        /// </summary>
        private T Resolve<T>()
        {
            return unityContainer.Resolve<T>();
        }

        /// <summary>
        /// Resolves from the one container, creating it (and registering every service) on first use.
        /// </summary>
        public static T ResolveMain<T>() => lazy.Value.Resolve<T>();

        /// <summary>
        /// The facade is registered with a container-controlled lifetime, so each read returns the
        /// same instance.
        /// </summary>
        internal static IApplicationFacade ApplicationFacade => ResolveMain<IApplicationFacade>();

        private void RegisterUnityIoC()
        {
            // RTreeXYZComparer keeps its tree between calls; because it is transient, each resolve
            // gets its own independent tree.
            unityContainer.RegisterType<IRTreeXYZComparer, RTreeXYZComparer>();
               unityContainer.RegisterType<ITransactionFactory, RevitTransactionFactory>();
            unityContainer.RegisterType<ITessellatorToLines, TessellatorToLines>();
            unityContainer.RegisterType<IDocumentSelectorPrototype, DocumentSelector>();
            unityContainer.RegisterType<ISelectionFiltersFactory, RevitSelectionFiltersFactory>();
            unityContainer.RegisterType<IFloorSketchFactory, RevitFloorSketchFactory>();
            unityContainer.RegisterType<IFloorAligner, ShapeByTopoAligner>();
            unityContainer.RegisterType<ICurveLoopMatcher, CurveLoopMatcher>();
            // ContainerControlledLifetimeManager keeps one facade for the container's life, unlike
            // the transient mappings around it.
            unityContainer.RegisterType<IApplicationFacade, FloorHoleCapsFacade>(new ContainerControlledLifetimeManager());
            unityContainer.RegisterType<IOptionsDialog, OptionDialog>();
            unityContainer.RegisterType<IFloorHoleCapsFactory, FloorHoleCapsFactory>();
            unityContainer.RegisterType<IFloorHolesProfilesFactory, FloorHolesProfilesFactory>();
            unityContainer.RegisterType<IVerticesOffsetFactory, RevitVerticesOffsetFactory>();
            unityContainer.RegisterType<ISearchViewFactory, RevitSearchViewFactory>();
            unityContainer.RegisterType<IHoleProfileVisualizationElementFactory, RevitHoleProfileVisualizationElementFactory>();
            unityContainer.RegisterType<ISettingsStorage, ExtensibleStorageSettingsStore>();
            unityContainer.RegisterType<IFloorHoleProfileSelector, HoleProfileSelector>();
            unityContainer.RegisterType<ICurveSimplifier, CurveSimplifier>();
            unityContainer.RegisterType<IFloorsFactory, FloorsFactory>();
            unityContainer.RegisterType<IElementCreator, FloorHoleCapsElementCreator>();
            unityContainer.RegisterType<IPointInPolygon, PointInPolygon>();
            unityContainer.RegisterType<IFloorHoleCapCreationResultStatusCheck, FloorHoleCapCreationResultStatusCheck>();
            // Any constructor that asks for IComparer<CurveLoop> gets the nesting-order comparer.
            unityContainer.RegisterType<IComparer<CurveLoop>, CurveLoopByNestingOrderComparer>();
            unityContainer.RegisterType<IElementGeometryFactory, RevitElementGeometryFactory>();
            // Mappings can target abstract base classes such as FeatureFlags as well as
            // interfaces; this one is also held as a single instance.
            unityContainer.RegisterType<FeatureFlags, RevitVersionReader>(new ContainerControlledLifetimeManager());
            unityContainer.RegisterType<SideOffsetSettingsFactory, DefaultSideOffsetSettingsFactory>();
            unityContainer.RegisterType<IOverlapChecker, OverlapChecker>();
            unityContainer.RegisterType<IStartupHandler, HoleDeletionFailureHandler>();
            // DirectShapeFactory is kept as one instance for every IDocumentActivator request.
            unityContainer.RegisterType<IDocumentActivator, DirectShapeFactory>(new ContainerControlledLifetimeManager());
            unityContainer.RegisterType<IProfileOffsetter, ProfileOffsetter>();
            // Like the other base-class mappings here, this one is transient.
            unityContainer.RegisterType<HoleOffsetter, DefaultHoleOffsetter>();
            unityContainer.RegisterType<ProfileBuilderBase, CurveLoopProfileFactory>();
            unityContainer.RegisterType<ProfileValidator, VoidCutChecker>();
            unityContainer.RegisterType<TreeBuilderBase, RTreeBuilder>();
            // The text translator is shared as well, so one instance serves all resolves.
            unityContainer.RegisterType<ITextTranslator, LocalizedTextProvider>(new ContainerControlledLifetimeManager());
        }
    }
}
