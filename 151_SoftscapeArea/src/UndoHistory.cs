namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using System.Linq;

internal static class UndoHistory
{
    #region Событие изменения состояния истории
    /// <summary>
    /// Событие изменения состояния истории
    /// </summary>
    private static event Action StateChanged;

    /// <summary>
    /// Регистрация метода, срабатывающего при изменении состояния истории
    /// </summary>
    public static void Subscribe(Action action)
    {
        StateChanged += action;
    }

    /// <summary>
    /// Отмена регистрации метода, срабатывающего при изменении состояния истории
    /// </summary>
    public static void Unsubscribe(Action action)
    {
        StateChanged -= action;
    }

    #endregion

    #region Свойства

    /// <summary>
    /// Position -1 means the initial state is current; otherwise it indexes _dataItems.
    /// </summary>
    private static List<LoopGroup> _dataItems = new List<LoopGroup>();
    private static int _position = GetStartPosition();
    private static LoopGroup _initialState = null;

    private static int GetStartPosition()
    {
        return -1;
    }

    /// <summary>
    /// Текущее состояние
    /// </summary>
    public static LoopGroup CurrentEntry()
    {
        // Out-of-range positions fall back to the initial state, which is null until
        // SetInitialEntry runs.
        if (_position < 0 || _position >= _dataItems.Count)
            return _initialState;

        return _dataItems[_position];
    }

    /// <summary>
    /// Является ли доступным действие Undo
    /// </summary>
    public static bool CanUndo() => _position >= 0;

    /// <summary>
    /// Является ли доступным действие Redo
    /// </summary>
    public static bool CanRedo() => _position < _dataItems.Count - 1;
    /// <summary>
    /// Список комманд на Undo
    /// </summary>
    public static IEnumerable<string> GetUndoNames() =>
        _dataItems.Take(_position - GetStartPosition()).Select((data) => data.GetName()).Reverse();
    /// <summary>
    /// Список комманд на Redo
    /// </summary>
    public static IEnumerable<string> GetRedoNames() =>
        _dataItems.Skip(_position + 1).Select((data) => data.GetName());

    #endregion

    #region Установка состояний

    /// <summary>
    /// Очистка списка состояний и установка начального состояния
    /// </summary>
    public static void Clear()
    {
        _dataItems.Clear();
        _position = -1;
        _initialState = null;
        StateChanged?.Invoke();
    }

    /// <summary>
    /// Установка первого элемента в список состояний
    /// </summary>
    /// <param name="data">Элемент данных, хранящих информацию об объектах</param>
    /// <param name="commandName">Имя команды, обозначающее состояние</param>
    public static void SetInitialEntry(List<LoopNode> data, string commandName)
    {
        // Starting a new initial state drops the whole history; unlike Clear, no change event is
        // raised here.
        if (_dataItems.Count > 0)
            Clear();

        _initialState = new LoopGroup(data, commandName);
        _position = -1;
    }

    /// <summary>
    /// Добавление нового состояния в список состояний
    /// </summary>
    /// <param name="data">Элемент данных, хранящих информацию об объектах</param>
    /// <param name="commandName">Имя команды, обозначающее состояние</param>
    public static void RecordEntry(List<LoopNode> data, string commandName)
    {
        // Recording after an undo discards the redo tail, for example position 0 of 3 entries
        // leaves 1 before the add.
        if (UndoHistory.CanRedo())
            _dataItems.RemoveRange(_position + 1, _dataItems.Count - (_position + 1));

        LoopGroup newState = new LoopGroup(data, commandName);
        _dataItems.Add(newState);
        _position = _dataItems.Count - 1;
        StateChanged?.Invoke();
    }
    #endregion


    #region Методы

    /// <summary>
    /// Отмена команд
    /// </summary>
    /// <param name="steps">Количество комманд на отмену</param>
    public static void Undo(int steps)
    {
        if (steps <= 0 || !CanUndo())
            return;

        // Steps beyond the history stop at the initial state, for example position 2 and 5 steps
        // give -1.
        _position = Math.Max(GetStartPosition(), _position - steps);
        StateChanged?.Invoke();
    }

    /// <summary>
    /// Повторение команд
    /// </summary>
    /// <param name="steps">Количество комманд на повторение</param>
    public static void Redo(int steps)
    {
        if (steps <= 0 || !CanRedo())
            return;

        // Caps at the last entry, for example position -1, 10 steps and 3 entries give 2.
        _position = Math.Min(_dataItems.Count - 1, _position + steps);
        StateChanged?.Invoke();
    }

    #endregion
}
