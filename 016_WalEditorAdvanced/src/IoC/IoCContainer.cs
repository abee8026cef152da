/*
 * Holds one Unity container for the add-in, registering the recalculator and two named updater
 * validators, and exposes static accessors that resolve them. The container is built on the first
 * access to any accessor and then reused. Lazy's default mode makes that first build thread-safe.
 */
using System;
using Unity;
using WalEditorAdvanced.PointsWork.InterfaceRecalculator;
using WalEditorAdvanced.Updaters.Interfaces;

namespace WalEditorAdvanced.IoC
{
    internal class IoCContainer
    {
        private static readonly Lazy<IoCContainer> _lazy =
                        new Lazy<IoCContainer>(() => { return new IoCContainer(); });
        private readonly IUnityContainer _container;
        /// <summary>
        /// The private constructor means the only instance is the one held by _lazy.
        /// </summary>
        private IoCContainer()
        {
            _container = new UnityContainer();
            InitContainer();
        }
        private void InitContainer()
        {
            // No lifetime manager is given, so Unity's default applies: each resolve builds a new
            // object. The names Delete and Modified must match the names used in the accessors
            // below, or the resolve fails.
            _container
                .RegisterType<IRecalculator, Recalculator>()
                .RegisterType<IUpdaterDataValidator, UpdaterDeleteDataValidator>("Delete")
                .RegisterType<IUpdaterDataValidator, UpdaterModifiedDataValidator>("Modified");
        }

        /// <summary>
        /// Class for recalculating.
        /// New calculation
        /// Calculation for updater Deletion
        /// Calculation for updater Modification
        /// </summary>
        public static IRecalculator Recalculator => _lazy.Value._container.Resolve<IRecalculator>();

        /// <summary>
        /// Updater data checker
        /// Deletion
        /// </summary>
        public static IUpdaterDataValidator UpdaterDeleteDataValidator =>
            _lazy.Value._container.Resolve<IUpdaterDataValidator>("Delete");
        /// <summary>
        /// Updater data checker
        /// Modification
        /// </summary>
        public static IUpdaterDataValidator UpdaterModifiedDataValidator =>
                     _lazy.Value._container.Resolve<IUpdaterDataValidator>("Modified");

        /// <summary>
        /// For types not registered above, Unity tries to build concrete classes directly; an
        /// interface that is not registered cannot be resolved.
        /// </summary>
        public static T Resolve<T>() => _lazy.Value._container.Resolve<T>();
    }
}
