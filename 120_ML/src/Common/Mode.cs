namespace ML.Common
{
    /// <summary>
    /// Перечисление видов работы
    /// </summary>
    public enum Mode
    {
        /// <summary>
        /// Разработка
        /// </summary>
        Updater,

        /// <summary>
        /// Работа
        /// </summary>
        User,

        /// <summary>
        /// Changes by the host (elements added)
        /// </summary>
        Revit,

        /// <summary>
        /// Changes by the tools (elements deleted)
        /// </summary>
        ML
    }
}
