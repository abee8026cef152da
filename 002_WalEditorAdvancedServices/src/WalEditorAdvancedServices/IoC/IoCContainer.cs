/*
 * Holds one Unity container, built and configured on first use, that maps IDocumentAdv to
 * DocumentAdv and resolves any type for the library.
 */
using Microsoft.Practices.Unity;
using System;
using WalEditorAdvancedServices.DocumentId;

namespace WalEditorAdvancedServices.IoC
{
    class IoCContainer
    {
        private readonly IUnityContainer _container;
        private IoCContainer()
        {
            _container = new UnityContainer();
            ConfigContainer();
        }
        /// <summary>
        /// Lazy delays construction until the first documentAdv or Resolve call and, in its default
        /// thread-safe mode, runs the constructor only once.
        /// </summary>
        private static readonly Lazy<IoCContainer> singleton =
        new Lazy<IoCContainer>(() => new IoCContainer());

        private void ConfigContainer()
        {
            this._container.RegisterType<IDocumentAdv, DocumentAdv>();
        }

        /// <summary>
        /// With no lifetime manager given at registration, Unity builds a new DocumentAdv on each
        /// access.
        /// </summary>
        public static IDocumentAdv documentAdv => singleton.Value._container.Resolve<IDocumentAdv>();
        public static T Resolve<T>()
        {
            return singleton.Value._container.Resolve<T>();
        }
    }
}
