using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.UI;
using MatchSlope.Common;
using MatchSlope.MVVM.View;
using MatchSlope.MVVM.VM;

namespace MatchSlope.Events.SourceSelectionEvent
{
    /// <summary>
    /// Класс для управления выбором объектов в Revit.
    /// Обеспечивает интеграцию между Revit API и WPF интерфейсом.
    /// </summary>
    public class SelectionEvent
    {
        /// <summary>
        /// The single ExternalEvent is created once and reused; later selections only swap the
        /// callback and arguments on the same handler.
        /// </summary>
        private ExternalEvent _exEvent; 
        private IExtendedExtrenalEventHandler _exEventHandler;
        private UIApplication _uiApplication;
        private SelectionArgs _selArgs;

        private static SelectionEvent _instance;

        /// <summary>
        /// Конструктор события выбора объектов.
        /// </summary>
        /// <param name="uiApplication">Экземпляр приложения Revit</param>
        /// <param name="postMethod">Метод, вызываемый после выбора объектов</param>
        /// <param name="args">Аргументы для обработки выбора</param>
        private SelectionEvent(UIApplication uiApplication, PostCommand postMethod, SelectionArgs args)
        {
            _uiApplication = uiApplication;
            _selArgs = args;

            _exEventHandler = new MainSelectionHandler();
            _exEventHandler.SetPostCommand(postMethod);
            _exEventHandler.SetSelectionArgs(args);
            _exEvent = ExternalEvent.Create(_exEventHandler);
        }

        /// <summary>
        /// Единственный экземпляр класса (паттерн Singleton).
        /// </summary>
        public static SelectionEvent Instance => _instance;

        /// <summary>
        /// Создает или обновляет единственный экземпляр SelectionEvent.
        /// </summary>
        /// <param name="uiapp">Экземпляр приложения Revit</param>
        /// <param name="postMethod">Метод обратного вызова после выбора</param>
        /// <param name="args">Аргументы для обработки выбора</param>
        public static void CreateInstance(UIApplication uiapp, 
            PostCommand postMethod, SelectionArgs args)
        {
            // The first call builds the event; every later call keeps the existing ExternalEvent
            // and only updates the handler, so the callback in use is always the one passed most
            // recently.
            if (_instance == null)
            {               
                _instance = new SelectionEvent(uiapp, postMethod, args);
            }
            else
            {
                // The second selection stage runs through this path, swapping the post command
                // from the second-stage start to the main command without creating a new
                // ExternalEvent.
                _instance.UpdateInstance(uiapp, postMethod, args);
            }
        }

        private void UpdateInstance(UIApplication uiapp, PostCommand postMethod, SelectionArgs args)
        {
            _uiApplication = uiapp;
            _selArgs = args;
            _exEventHandler.SetPostCommand(postMethod);
            _exEventHandler.SetSelectionArgs(args);
        }

        /// <summary>
        /// Запускает процесс выбора объектов.
        /// </summary>
        public static void StartSelection()
        {
            // Throws if CreateInstance has not been called first, because _instance is still null.
            _instance.RunSelection();
        }

        /// <summary>
        /// Внутренний метод запуска выбора объектов.
        /// Отображает окно и вызывает внешнее событие Revit.
        /// </summary>
        private void RunSelection()
        {
          
            // Raise only queues the handler until Revit is idle, so the preview window below is
            // shown before the selection actually starts.
            _exEvent.Raise();
       
            var window = GetWindow();
            window.Show();
        }
              
        /// <summary>
        /// Создает и настраивает окно предварительного просмотра.
        /// </summary>
        /// <returns>Окно SelectionView с привязкой к ViewModel</returns>
        /// <remarks>
        /// Автоматически связывает окно с главным окном Revit
        /// и устанавливает стартовую позицию.
        /// </remarks>
        private Window GetWindow()
        {
            var window = new SelectionView();

            var helper = new WindowInteropHelper(window);

            // Setting the Revit main window as owner keeps the modeless window above Revit and
            // ties its lifetime to it.
            helper.Owner = this._uiApplication.MainWindowHandle;

            this.SetLocationByCurrentMonitor(window);          
      
            // Registering this view model lets the selection handler update the count and close
            // the window through ViewModelManager without holding a reference to the window.
            var viewModel = new ViewModel(_selArgs.Message);           
            viewModel.OnRequestClose += (s, e) => window.Close();
            ViewModelManager.SetInstance(viewModel);            
            // Repeats the label already set by the constructor; it has no effect beyond sending
            // another change notification.
            viewModel.LabelText = _selArgs.Message;
            
            window.DataContext = viewModel;
            return window;
        }

        /// <summary>
        /// Настраивает позицию окна в соответствии с текущим монитором.
        /// </summary>
        /// <param name="win">Окно для позиционирования</param>
        /// <remarks>
        /// Использует WindowTools для вычисления оптимальной стартовой позиции.
        /// </remarks>
        private void SetLocationByCurrentMonitor(Window win)
        {
            var point = NordeZa.InterfaceTools.WindowTools.WindowProvider.GetLocationPoint(this._uiApplication);
            // Manual startup location is required, or WPF ignores the Left and Top values below.
            win.WindowStartupLocation = WindowStartupLocation.Manual;
            win.Left = point.X;
            win.Top = point.Y;
        }
    }
}
