namespace MatchSlope.MVVM.VM
{
    /// <summary>
    /// Менеджер для управления экземпляром ViewModel в плагине MatchSlope.
    /// </summary>
    /// <remarks>
    /// Обеспечивает паттерн Singleton для ViewModel и предоставляет методы для управления
    /// состоянием выбора элементов и закрытия окон.
    /// </remarks>
    public class ViewModelManager
    {
        /// <summary>
        /// Единственный экземпляр ViewModel в рамках приложения.
        /// </summary>
        private static ViewModel _viewModel;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ViewModelManager"/>.
        /// </summary>
        public ViewModelManager()
        {
        }

        /// <summary>
        /// Устанавливает экземпляр ViewModel в менеджере.
        /// </summary>
        /// <param name="viewModel">Экземпляр ViewModel для установки.</param>
        public static void SetInstance(ViewModel viewModel)
        {
            // Only one view model is tracked; each new selection window replaces the last one.
            _viewModel = viewModel;
        }

        /// <summary>
        /// Обновляет счетчик выбранных элементов в текущем ViewModel.
        /// </summary>
        /// <param name="count">Новое значение счетчика выбранных элементов.</param>
        public static void SetCount(int count)
        {
            // Throws if SetInstance has not yet been called.
            _viewModel.ElementCount = count;
        }

        /// <summary>
        /// Закрывает текущее окно, отображающее ViewModel.
        /// </summary>
        public static void CloseWindow()
        {
            // Closes whichever window was registered most recently, not necessarily the one the
            // caller has in mind.
            _viewModel.CloseView();
        }
    }
}
