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
        User
    }
}
