namespace LineScatterIoC.Commands.Common
{
    /// <summary>
    ///     Класс без логики, нужен только для того, чтобы хранить класс с сообщением для пользователя об ошибках.
    /// </summary>
    public static class ProjectGuid
    {
        /// <summary>
        ///     Cообщение для пользователя об ошибке,
        ///     которая может возникнуть при изменении объединённой групп элементов путём
        ///     их ручного задания.
        /// </summary>
        public static string GroupChangedWarningMessage =>
            "Person";

        /// <summary>
        ///     Cообщение для пользователя об ошибке, которая может возникнуть при отсутствии этажа.
        /// </summary>
        public static string LevelDoesntExistErrorMessage =>
            "To place the 'Scatter Element' families, your Revit project should contain at least one Level.";

        /// <summary>
        ///     Cообщение для пользователя об ошибке, которая может возникнуть при неправильной работе алгоритма.
        /// </summary>
        public static string ScatterElementDoesntExistErrorMessage =>
            "Cannot perform this action because the 'Scatter Element' family doesn't exist in the current project.";
    }
}
