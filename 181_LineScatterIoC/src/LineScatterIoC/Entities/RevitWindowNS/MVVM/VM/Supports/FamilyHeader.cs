namespace LineScatterIoC.Entities.RevitWindowNS.MVVM.VM.Supports
{
    /// <summary>
    ///     Wrapper простого типа данных для более красивого и безопасного отображения в View класса
    ///     <see cref="ExternalCommandViewModel" />.
    /// </summary>
    public class FamilyHeader
    {
        /// <summary>
        ///     Имя семейства Revit.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     ID категории семейства Revit.
        /// </summary>
        public string Id { get; set; }
    }
}
