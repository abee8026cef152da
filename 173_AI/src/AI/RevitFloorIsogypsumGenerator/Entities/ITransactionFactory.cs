#if REVIT2021
using Autodesk.Revit.DB;
#else
using Autodesk.Revit.DB;
#endif

namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    /// <summary>Фабрика транзакций</summary>
    public interface ITransactionFactory
    {
        /// <summary>Создать транзакцию, обернутую в собственный класс</summary>
        /// <param name="document">Обрабатываемый документ</param>
        /// <param name="name">Имя транзакции</param>
        /// <param name="swallowAllWarnings">
        ///     Отменить отображения всех предуприждений при завершении без необходимости подтверждения
        ///     транзакции пользователем
        /// </param>
        ITransaction StartTransaction(Document document, string name, bool swallowAllWarnings = false);
    }
}
