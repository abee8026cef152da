/*
 * Holds one lazily created Unity container that maps the add-in's service interfaces to their
 * implementations. Four services are registered as container-wide singletons. Every other service
 * gets a new instance on each resolve, so any state kept in those objects is not shared between
 * consumers.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities;
using RevitFloorHoleCaps.Entities.CurveLoopMatcherNS;
using RevitFloorHoleCaps.Entities.CurveSimplifierNS;
using RevitFloorHoleCaps.Entities.ExtensibleStorage.SettingsStorage;
using RevitFloorHoleCaps.Entities.FloorCreatorNS;
using RevitFloorHoleCaps.Entities.Geometry;
using RevitFloorHoleCaps.Entities.Holes;
using RevitFloorHoleCaps.Entities.Holes.Profiles;
using RevitFloorHoleCaps.Entities.Holes.Vertices;
using RevitFloorHoleCaps.Entities.Holes.Visualization;
using RevitFloorHoleCaps.Entities.Interface;
using RevitFloorHoleCaps.Entities.Selection;
using RevitFloorHoleCaps.Entities.ShapeByTopoFloorAligner;
using RevitFloorHoleCaps.Entities.Sketches;
using RevitFloorHoleCaps.Entities.TessellatorToLinesNS;
using RevitFloorHoleCaps.Entities.Transactions;
using RevitFloorHoleCaps.Entities.XYZComparerNS;
using RevitFloorHoleCaps.Services;
using Unity;
using Unity.Lifetime;

namespace RevitFloorHoleCaps.IoC
{
    public class IoCContainer
    {
        /// <summary>
        /// A Lazy built from a factory defaults to thread-safe execution-and-publication, so the
        /// container is built once, on the first Value access, even under concurrent calls.
        /// </summary>
        private static readonly Lazy<IoCContainer> AppLazy =
            new Lazy<IoCContainer>(() => new IoCContainer());
        
        private readonly IUnityContainer _unity;
        /// <summary>
        /// The constructor is private, so the only instance comes from AppLazy.
        /// </summary>
        private IoCContainer()
        {
            _unity = new UnityContainer();
            // Registrations must be in place before any Resolve, and running Setup in the
            // constructor ensures that.
            Setup();
        }

        /// <summary>
        /// Unity builds the registered type and injects its constructor dependencies from these
        /// same registrations; resolving an unregistered interface fails.
        /// </summary>
        private T Resolve<T>() => _unity.Resolve<T>();

        private void Setup()
        {
            
            // ContainerControlledLifetimeManager keeps one instance for the container's lifetime,
            // so every resolve of the translator returns the same object.
            _unity.RegisterType<IMultilangTranslator, MultilangTranslator>(new ContainerControlledLifetimeManager());
            // With no lifetime manager, Unity's default transient lifetime creates a fresh
            // RTreeBuilder on each resolve.
            _unity.RegisterType<IRTreeBuilder, RTreeBuilder>();
            _unity.RegisterType<IHoleValidator, HoleValidator>();
            _unity.RegisterType<IHoleProfileBuilder, HoleProfileFilter>();
            _unity.RegisterType<IHoleProfileCreator, CompositeHandler>();
            _unity.RegisterType<IHoleProfileOffsetter, HoleProfileBuilder>();
            // Registered as a singleton, so every consumer shares one DirectShapeCreator instance.
            _unity.RegisterType<IElementResolver, DirectShapeCreator>(new ContainerControlledLifetimeManager());
            _unity.RegisterType<IProfileSplitter, ProfileSplitter>();
            _unity.RegisterType<IHoleIntersectionChecker, DocumentCommandHandler>();
            _unity.RegisterType<IRTreeXYZComparer, RTreeXYZComparer>();
            _unity.RegisterType<IFloorPreparer, FloorPreparer>();
            // Also a singleton: one DefaultHoleOptions instance is shared by all consumers.
            _unity.RegisterType<IToposolidSettings, DefaultHoleOptions>(new ContainerControlledLifetimeManager());
            _unity.RegisterType<ISearchViewFactory, RevitSearchViewFactory>();
            _unity.RegisterType<IVerticesOffsetFactory, RevitVerticesOffsetFactory>();
            _unity.RegisterType<IPointInPolygon, PointInPolygon>();
            // Any constructor that asks for IComparer<CurveLoop> receives this comparer.
            _unity.RegisterType<IComparer<CurveLoop>, CurveLoopByNestingOrderComparer>();
            _unity.RegisterType<IFloorHoleProfileSelector, RevitFloorHoleProfileSelector>();
            _unity.RegisterType<IHoleProfileVisualizationElementFactory, RevitHoleProfileVisualizationElementFactory>();
            _unity.RegisterType<IFloorHoleCapCreationResultStatusCheck, FloorHoleCapCreationResultStatusCheck>();
            _unity.RegisterType<IOptionsDialog, OptionDialog>();
            _unity.RegisterType<IFloorAligner, ShapeByTopoAligner>();
            _unity.RegisterType<ISettingsStorage, SettingsStorageSqLite>();
            _unity.RegisterType<ICurveSimplifier, RentaVexSimplifier>();
            _unity.RegisterType<IElementCreator, FloorHoleElementCreator>();
            _unity.RegisterType<ICurveLoopMatcher, CurveLoopMatcher>();
            _unity.RegisterType<ITessellatorToLines, TessellatorToLines>();
            _unity.RegisterType<IFloorHoleCapsFactory, RevitFloorHoleCapsFactory>();
            _unity.RegisterType<IFloorHolesProfilesFactory, FloorHolesProfilesFactory>();
            _unity.RegisterType<IFloorSketchFactory, RevitFloorSketchFactory>();
            _unity.RegisterType<IFloorsFactory, FloorsFactory>();
            _unity.RegisterType<IElementGeometryFactory, RevitElementGeometryFactory>();
            _unity.RegisterType<ITransactionFactory, RevitTransactionFactory>();
            _unity.RegisterType<ISelectionFiltersFactory, RevitSelectionFiltersFactory>();
            _unity.RegisterType<IDocumentSelectorPrototype, DocumentSelector>();
            // The facade is a singleton. Registration order does not affect resolution, because
            // Unity resolves each type only when it is requested.
            _unity.RegisterType<IApplicationFacade, ApplicationFacade>(new ContainerControlledLifetimeManager());


        }
        
    }
}
