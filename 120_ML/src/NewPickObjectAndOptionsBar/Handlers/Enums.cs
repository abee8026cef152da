using System;

namespace ML.NewPickObjectAndOptionsBar.Handlers
{
    public enum DpiType
    {
        /// <summary>
        /// Effective is value zero, so a default or unset DpiType field reads as Effective.
        /// </summary>
        Effective,
        Angular,
        Raw
    }

    /// <summary>
    /// Enum NeedToDrawLine содержит свойства для определения необходимости
    /// установки линии.
    /// </summary>
    public enum NeedToDrawLine
    {
        /// <summary>
        /// Не нужно делать установку
        /// </summary>
        Not,
        /// <summary>
        /// Нужно сделать установку
        /// </summary>
        DrawLine
    }
}
