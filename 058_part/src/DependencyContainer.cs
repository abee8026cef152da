/*
 * Builds one Unity container, created lazily through _Lazy, and maps each abstraction the tool
 * uses to a concrete class. The constructor fills in every registration before anything can be
 * resolved, and Resolve<T> passes each request straight to that container.
 */
using System;
using JetBrains.Annotations;
using Microsoft.Practices.Unity;


internal sealed class DependencyContainer
{
    [NotNull]
    private readonly IUnityContainer _unityContainer;

    #region Constructors and Destructors

    private DependencyContainer()
    {
        _unityContainer = new UnityContainer();
        // Registration has to finish here, because Resolve on this container depends on these
        // mappings.
        _RegisterTypes();
    }
    #endregion


    #region Properties

    [NotNull]
    private static readonly Lazy<DependencyContainer> _Lazy =
      new Lazy<DependencyContainer>(() => new DependencyContainer());

    #endregion

    #region Public methods
    [NotNull]
    private T Resolve<T>()
    {
        var resolved = _unityContainer.Resolve<T>();

        return resolved;
    }

    private void _RegisterTypes()
    {
        // Types given a ContainerControlledLifetimeManager share one instance per container.
        // IToolService and DataStore get no lifetime manager, so Unity builds a new instance on
        // each resolve.
        _unityContainer.RegisterType<StateStore, TargetHolder>
            (new ContainerControlledLifetimeManager()).RegisterType<IShapeCreator,
             DirectShapeCreator>(new ContainerControlledLifetimeManager()).RegisterType
                <FilterFactory, ElementPickFilter>(new ContainerControlledLifetimeManager()).
                RegisterType<IToolService, ToolService>()
            .RegisterType<IEscapeKeySender, EscapeKeySender>(new ContainerControlledLifetimeManager())
            .RegisterType<TransactionCommitter, ViewSketchPlaneHandler>(new ContainerControlledLifetimeManager())
            .RegisterType<PickHandlerBase, CurbRampPicker>(new ContainerControlledLifetimeManager())
            .RegisterType<DataStore, RampCreationController>()
            .RegisterType<ViewProcessorBase, ViewVisibilityUpdater>(new ContainerControlledLifetimeManager())
            .RegisterType<ISelectionCommand, SelectionCommand>(new ContainerControlledLifetimeManager());
    }
    #endregion
}
