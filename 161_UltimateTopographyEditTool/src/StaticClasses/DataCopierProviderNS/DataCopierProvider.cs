using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.DataCopierNS;

namespace UltimateTopographyEditTool.StaticClasses.DataCopierProviderNS
{
    /// <summary>
    /// Класс для копирования данных между элементами.
    /// </summary>
    public class DataCopierProvider
    {
        #region Методы

        /// <summary>
        /// Получить экземпляр для копирования данных.
        /// </summary>
        /// <returns>Экземпляр <see cref="IDataCopier"/> для копирования данных.</returns>
        public static IDataCopier GetInstance()
        {
            // Each call resolves from the container, so whether callers share one instance depends
            // on how IDataCopier is registered.
            return IoCContainer.ResolveMain<IDataCopier>();
        }

        #endregion
    }
}
