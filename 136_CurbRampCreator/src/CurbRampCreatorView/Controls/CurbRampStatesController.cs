/*
 * Keeps the two history drop-downs of an UndoRedo control and the host's quick access toolbar
 * undo/redo stack in step with counters held on ApplicationSettings.CurbRampViewModel. Each public
 * method moves transactions between UndoTransactionsCount and RedoTransactionsCount, updates
 * IsUndoEnabled and IsRedoEnabled, then clears and rebuilds undoControl and uz from the new
 * counts. Finally it asks QuickAccessToolBarService for the host's pending entry names and runs
 * enough host steps to reach the matching curb ramp transactions. The parameterless overloads move
 * one transaction, for the quick access buttons, and the count overloads move several, for the
 * history menu. All state lives in static ApplicationSettings, so every call needs
 * CurbRampViewModel and its UndoRedoControl to be set.
 */
namespace CurbRampCreator.CurbRampCreatorView.Controls
{
    using CurbRampCreator.Handlers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using UIFrameworkServices;

    /// <summary>
    /// Holds no state of its own; the counters on CurbRampViewModel are the only record of how many
    /// curb ramp transactions sit on each side, and every method rebuilds the menus from them.
    /// </summary>
    public static class CurbRampStatesController
    {
        /// <summary>
        /// Выполняет операцию повтора для элементов управления истории и обновляет элементы управления на интерфейсе
        /// Выполняется, если нажать кнопку повтора в меню быстрого доступа
        /// </summary>
        public static void Redo()
        {
            // The control is read once; the menus and the handler methods wired below all come
            // from this same instance, so clicks on rebuilt entries route back to it.
            UndoRedo undoRedo = ApplicationSettings.CurbRampViewModel.UndoRedoControl;

            // Checked before the counters change: zero here means the undo side was empty and is
            // about to get its first entry, so undo is switched on ahead of the increment.
            if (ApplicationSettings.CurbRampViewModel.UndoTransactionsCount == 0)
            {
                ApplicationSettings.CurbRampViewModel.IsUndoEnabled = true;
            }

            // One transaction moves from the redo side to the undo side. For example, undo 2 and
            // redo 3 become undo 3 and redo 2, and the menus below are sized from these new
            // values.
            ApplicationSettings.CurbRampViewModel.UndoTransactionsCount++;
            ApplicationSettings.CurbRampViewModel.RedoTransactionsCount--;

            // Both lists are emptied and rebuilt in full on every call; entries are never patched
            // in place, so each rebuild must add everything the list should show.
            undoRedo.undoControl.Items.Clear();
            undoRedo.uz.Items.Clear();

            // One identical entry is added per undo transaction, all with the same header, so
            // entries differ only by their position in the menu.
            for (int i = 0; i < ApplicationSettings.CurbRampViewModel.UndoTransactionsCount; i++)
            {
                MenuItem undoItem = new MenuItem()
                {
                    Header = ApplicationSettings.CurbRampTransactionName,
                    Tag = "undoControlButton",
                    Margin = new Thickness(0)
                };

                undoItem.MouseEnter += undoRedo.UndoMenuItem_MouseEnter;
                undoItem.MouseLeave += undoRedo.UndoMenuItem_MouseLeave;
                // Click is wired only on transaction entries; the cancel entry below gets hover
                // handlers but no Click.
                undoItem.Click += undoRedo.UndoMenuItem_Click;

                undoRedo.undoControl.Items.Add(undoItem);
            }

            // Each rebuilt list ends with a separator followed by a cancel entry, placed after the
            // transaction entries.
            undoRedo.undoControl.Items.Add(new Separator() { Tag = "Line", Margin = new Thickness(-30, 0, 0, 0) });

            MenuItem undoCancelItem = new MenuItem()
            {
                Header = ApplicationSettings.CurbRampCancelTransactionName,
                Tag = "undoControlButton cancel",
                Margin = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            undoCancelItem.MouseEnter += undoRedo.UndoCancelMenuItem_MouseEnter;
            undoCancelItem.MouseLeave += undoRedo.UndoCancelMenuItem_MouseLeave;

            undoRedo.undoControl.Items.Add(undoCancelItem);

            // When the redo side has become empty, the list cleared above stays empty and redo is
            // switched off; otherwise the redo entries, separator and cancel entry are rebuilt
            // into uz with the same layout.
            if (ApplicationSettings.CurbRampViewModel.RedoTransactionsCount == 0)
            {
                ApplicationSettings.CurbRampViewModel.IsRedoEnabled = false;
            }
            else
            {
                for (int i = 0; i < ApplicationSettings.CurbRampViewModel.RedoTransactionsCount; i++)
                {
                    MenuItem redoItem = new MenuItem()
                    {
                        Header = ApplicationSettings.CurbRampTransactionName,
                        Tag = "undoControlButton",
                        Margin = new Thickness(0)
                    };

                    redoItem.MouseEnter += undoRedo.RedoMenuItem_MouseEnter;
                    redoItem.MouseLeave += undoRedo.RedoMenuItem_MouseLeave;
                    redoItem.Click += undoRedo.RedoMenuItem_Click;

                    undoRedo.uz.Items.Add(redoItem);
                }

                undoRedo.uz.Items.Add(new Separator() { Tag = "Line", Margin = new Thickness(-30, 0, 0, 0) });

                MenuItem redoCancelItem = new MenuItem()
                {
                    Header = ApplicationSettings.CurbRampCancelTransactionName,
                    Tag = "undoControlButton cancel",
                    Margin = new Thickness(0),
                    HorizontalAlignment = HorizontalAlignment.Stretch
                };

                redoCancelItem.MouseEnter += undoRedo.RedoCancelMenuItem_MouseEnter;
                redoCancelItem.MouseLeave += undoRedo.RedoCancelMenuItem_MouseLeave;
                undoRedo.uz.Items.Add(redoCancelItem);
            }

            // The flag false is the one the redo paths pass, and true the one the undo paths pass;
            // the host returns its pending entry names, which may include entries from other
            // commands.
            List<String> items = QuickAccessToolBarService.collectUndoRedoItems(false).ToList();

            // With an empty host list no host step runs, yet the counters and menus above have
            // already changed.
            if (items.Any())
            {
                // The position of the first entry named like a curb ramp transaction, plus one, is
                // the number of host steps, so that entry and everything before it are covered.
                // For example, ["Other", "Curb"] gives 1 + 1 = 2. If no entry matches, IndexOf
                // returns -1 and count becomes 0.
                int count = items.IndexOf(ApplicationSettings.CurbRampTransactionName) + 1;
                QuickAccessToolBarService.performMultipleUndoRedoOperations(false, count);
            }
        }

        /// <summary>
        /// Выполняет операцию "отмены" для элементов управления истории и обновляет элементы управления на интерфейсе
        /// Выполняется, если нажать кнопку "отмены" в меню быстрого доступа
        /// </summary>
        public static void Undo()
        {
            // Mirrors Redo() with the two sides swapped: the redo list is rebuilt first because it
            // gains an entry here, and the undo list is rebuilt only if transactions remain.
            UndoRedo undoRedo = ApplicationSettings.CurbRampViewModel.UndoRedoControl;

            // Zero before the increment means redo was unavailable and is about to receive its
            // first transaction, so it is enabled here.
            if (ApplicationSettings.CurbRampViewModel.RedoTransactionsCount == 0)
            {
                ApplicationSettings.CurbRampViewModel.IsRedoEnabled = true;
            }

            // For example, undo 1 and redo 0 become undo 0 and redo 1, which enables redo above
            // and disables undo below.
            ApplicationSettings.CurbRampViewModel.UndoTransactionsCount--;
            ApplicationSettings.CurbRampViewModel.RedoTransactionsCount++;

            undoRedo.undoControl.Items.Clear();
            undoRedo.uz.Items.Clear();

            for (int i = 0; i < ApplicationSettings.CurbRampViewModel.RedoTransactionsCount; i++)
            {
                MenuItem redoItem = new MenuItem()
                {
                    Header = ApplicationSettings.CurbRampTransactionName,
                    Tag = "undoControlButton",
                    Margin = new Thickness(0)
                };

                redoItem.MouseEnter += undoRedo.RedoMenuItem_MouseEnter;
                redoItem.MouseLeave += undoRedo.RedoMenuItem_MouseLeave;
                redoItem.Click += undoRedo.RedoMenuItem_Click;

                undoRedo.uz.Items.Add(redoItem);
            }

            undoRedo.uz.Items.Add(new Separator() { Tag = "Line", Margin = new Thickness(-30, 0, 0, 0) });

            MenuItem redoCancelItem = new MenuItem()
            {
                Header = ApplicationSettings.CurbRampCancelTransactionName,
                Tag = "undoControlButton cancel",
                Margin = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            redoCancelItem.MouseEnter += undoRedo.RedoCancelMenuItem_MouseEnter;
            redoCancelItem.MouseLeave += undoRedo.RedoCancelMenuItem_MouseLeave;
            undoRedo.uz.Items.Add(redoCancelItem);

            // When nothing is left to undo, undoControl stays cleared and undo is switched off.
            if (ApplicationSettings.CurbRampViewModel.UndoTransactionsCount == 0)
            {
                ApplicationSettings.CurbRampViewModel.IsUndoEnabled = false;
            }
            else
            {
                for (int i = 0; i < ApplicationSettings.CurbRampViewModel.UndoTransactionsCount; i++)
                {
                    MenuItem undoItem = new MenuItem()
                    {
                        Header = ApplicationSettings.CurbRampTransactionName,
                        Tag = "undoControlButton",
                        Margin = new Thickness(0)
                    };

                    undoItem.MouseEnter += undoRedo.UndoMenuItem_MouseEnter;
                    undoItem.MouseLeave += undoRedo.UndoMenuItem_MouseLeave;
                    undoItem.Click += undoRedo.UndoMenuItem_Click;

                    undoRedo.undoControl.Items.Add(undoItem);
                }

                undoRedo.undoControl.Items.Add(new Separator() { Tag = "Line", Margin = new Thickness(-30, 0, 0, 0) });

                MenuItem undoCancelItem = new MenuItem()
                {
                    Header = ApplicationSettings.CurbRampCancelTransactionName,
                    Tag = "undoControlButton cancel",
                    Margin = new Thickness(0),
                    HorizontalAlignment = HorizontalAlignment.Stretch
                };

                undoCancelItem.MouseEnter += undoRedo.UndoCancelMenuItem_MouseEnter;
                undoCancelItem.MouseLeave += undoRedo.UndoCancelMenuItem_MouseLeave;

                undoRedo.undoControl.Items.Add(undoCancelItem);
            }

            // Passes true, the undo side; as in Redo(), host steps run up to and including the
            // first curb ramp entry, and a missing entry gives a count of 0.
            List<String> items = QuickAccessToolBarService.collectUndoRedoItems(true).ToList();

            if (items.Any())
            {
                int count = items.IndexOf(ApplicationSettings.CurbRampTransactionName) + 1;
                QuickAccessToolBarService.performMultipleUndoRedoOperations(true, count);
            }
        }

        /// <summary>
        /// Выполняет операцию повтора для элементов управления истории и обновляет элементы управления на интерфейсе
        /// Выполняется, если нажать кнопку повтора в меню истории
        /// </summary>
        /// <param name="count">Количество транзакций</param>
        public static void Redo(int count)
        {
            // Works like Redo() but moves count transactions at once, as picked in the history
            // list. The counters are changed by count without bounds checks, so the caller must
            // keep count within RedoTransactionsCount.
            UndoRedo undoRedo = ApplicationSettings.CurbRampViewModel.UndoRedoControl;

            if (ApplicationSettings.CurbRampViewModel.UndoTransactionsCount == 0)
            {
                ApplicationSettings.CurbRampViewModel.IsUndoEnabled = true;
            }

            // For example, count 3 with undo 1 and redo 4 gives undo 4 and redo 1, and the lists
            // below are rebuilt with 4 and 1 entries.
            ApplicationSettings.CurbRampViewModel.UndoTransactionsCount += count;
            ApplicationSettings.CurbRampViewModel.RedoTransactionsCount -= count;

            undoRedo.undoControl.Items.Clear();
            undoRedo.uz.Items.Clear();

            for (int i = 0; i < ApplicationSettings.CurbRampViewModel.UndoTransactionsCount; i++)
            {
                MenuItem undoItem = new MenuItem()
                {
                    Header = ApplicationSettings.CurbRampTransactionName,
                    Tag = "undoControlButton",
                    Margin = new Thickness(0)
                };

                undoItem.MouseEnter += undoRedo.UndoMenuItem_MouseEnter;
                undoItem.MouseLeave += undoRedo.UndoMenuItem_MouseLeave;
                undoItem.Click += undoRedo.UndoMenuItem_Click;

                undoRedo.undoControl.Items.Add(undoItem);
            }

            undoRedo.undoControl.Items.Add(new Separator() { Tag = "Line", Margin = new Thickness(-30, 0, 0, 0) });

            MenuItem undoCancelItem = new MenuItem()
            {
                Header = ApplicationSettings.CurbRampCancelTransactionName,
                Tag = "undoControlButton cancel",
                Margin = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            undoCancelItem.MouseEnter += undoRedo.UndoCancelMenuItem_MouseEnter;
            undoCancelItem.MouseLeave += undoRedo.UndoCancelMenuItem_MouseLeave;

            undoRedo.undoControl.Items.Add(undoCancelItem);

            // Same rule as in Redo(): an emptied redo side disables redo and leaves its list
            // cleared.
            if (ApplicationSettings.CurbRampViewModel.RedoTransactionsCount == 0)
            {
                ApplicationSettings.CurbRampViewModel.IsRedoEnabled = false;
            }
            else
            {
                for (int i = 0; i < ApplicationSettings.CurbRampViewModel.RedoTransactionsCount; i++)
                {
                    MenuItem redoItem = new MenuItem()
                    {
                        Header = ApplicationSettings.CurbRampTransactionName,
                        Tag = "undoControlButton",
                        Margin = new Thickness(0)
                    };

                    redoItem.MouseEnter += undoRedo.RedoMenuItem_MouseEnter;
                    redoItem.MouseLeave += undoRedo.RedoMenuItem_MouseLeave;
                    redoItem.Click += undoRedo.RedoMenuItem_Click;

                    undoRedo.uz.Items.Add(redoItem);
                }

                undoRedo.uz.Items.Add(new Separator() { Tag = "Line", Margin = new Thickness(-30, 0, 0, 0) });

                MenuItem redoCancelItem = new MenuItem()
                {
                    Header = ApplicationSettings.CurbRampCancelTransactionName,
                    Tag = "undoControlButton cancel",
                    Margin = new Thickness(0),
                    HorizontalAlignment = HorizontalAlignment.Stretch
                };

                redoCancelItem.MouseEnter += undoRedo.RedoCancelMenuItem_MouseEnter;
                redoCancelItem.MouseLeave += undoRedo.RedoCancelMenuItem_MouseLeave;
                undoRedo.uz.Items.Add(redoCancelItem);
            }

            // The host list is scanned for every matching entry, not just the first, because count
            // transactions must be covered.
            List<String> items = QuickAccessToolBarService.collectUndoRedoItems(false).ToList();

            if (items.Any())
            {
                //коллекция индексов транзакций буфера
                List<int> indexes = new List<int>();

                //поиск индексов транзакций
                for (int i = 0; i < items.Count; i++)
                {
                    // Exact string equality with the transaction name. Entries from other commands
                    // are skipped but keep their positions, and those positions set the number of
                    // host steps.
                    if (items[i] == ApplicationSettings.CurbRampTransactionName)
                    {
                        indexes.Add(i);
                    }
                }

                //условие выполняется только в том случае, если транзакций в стеке хватает для разворачивания
                if (indexes.Count >= count)
                {
                    // The count-th matching position becomes the last host step. For example, with
                    // ["A", "Curb", "B", "Curb", "Curb"] and count 2, indexes is [1, 3, 4],
                    // Take(2) gives [1, 3], Last is 3, so 4 steps run, including "B". With count
                    // 0, Take yields an empty sequence and Last throws InvalidOperationException,
                    // so count must be at least 1.
                    int index = indexes.Take(count).Last();
                    QuickAccessToolBarService.performMultipleUndoRedoOperations(false, (index + 1));
                }
            }
        }

        /// <summary>
        /// Выполняет операцию "отмены" для элементов управления истории и обновляет элементы управления на интерфейсе
        /// Выполняется, если нажать кнопку "отмены" в меню истории
        /// </summary>
        /// <param name="count">Количество транзакций</param>
        public static void Undo(int count)
        {
            // Mirrors Redo(int) with the sides swapped; the caller must keep count within
            // UndoTransactionsCount because nothing here bounds it.
            UndoRedo undoRedo = ApplicationSettings.CurbRampViewModel.UndoRedoControl;

            if (ApplicationSettings.CurbRampViewModel.RedoTransactionsCount == 0)
            {
                ApplicationSettings.CurbRampViewModel.IsRedoEnabled = true;
            }

            // For example, count 2 with undo 2 and redo 0 gives undo 0 and redo 2: redo was
            // enabled above and undo is disabled below.
            ApplicationSettings.CurbRampViewModel.UndoTransactionsCount -= count;
            ApplicationSettings.CurbRampViewModel.RedoTransactionsCount += count;

            undoRedo.undoControl.Items.Clear();
            undoRedo.uz.Items.Clear();

            for (int i = 0; i < ApplicationSettings.CurbRampViewModel.RedoTransactionsCount; i++)
            {
                MenuItem redoItem = new MenuItem()
                {
                    Header = ApplicationSettings.CurbRampTransactionName,
                    Tag = "undoControlButton",
                    Margin = new Thickness(0)
                };

                redoItem.MouseEnter += undoRedo.RedoMenuItem_MouseEnter;
                redoItem.MouseLeave += undoRedo.RedoMenuItem_MouseLeave;
                redoItem.Click += undoRedo.RedoMenuItem_Click;

                undoRedo.uz.Items.Add(redoItem);
            }

            undoRedo.uz.Items.Add(new Separator() { Tag = "Line", Margin = new Thickness(-30, 0, 0, 0) });

            MenuItem redoCancelItem = new MenuItem()
            {
                Header = ApplicationSettings.CurbRampCancelTransactionName,
                Tag = "undoControlButton cancel",
                Margin = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            redoCancelItem.MouseEnter += undoRedo.RedoCancelMenuItem_MouseEnter;
            redoCancelItem.MouseLeave += undoRedo.RedoCancelMenuItem_MouseLeave;
            undoRedo.uz.Items.Add(redoCancelItem);

            // An emptied undo side disables undo and leaves undoControl cleared; otherwise it is
            // rebuilt with the usual entries, separator and cancel entry.
            if (ApplicationSettings.CurbRampViewModel.UndoTransactionsCount == 0)
            {
                ApplicationSettings.CurbRampViewModel.IsUndoEnabled = false;
            }
            else
            {
                for (int i = 0; i < ApplicationSettings.CurbRampViewModel.UndoTransactionsCount; i++)
                {
                    MenuItem undoItem = new MenuItem()
                    {
                        Header = ApplicationSettings.CurbRampTransactionName,
                        Tag = "undoControlButton",
                        Margin = new Thickness(0)
                    };

                    undoItem.MouseEnter += undoRedo.UndoMenuItem_MouseEnter;
                    undoItem.MouseLeave += undoRedo.UndoMenuItem_MouseLeave;
                    undoItem.Click += undoRedo.UndoMenuItem_Click;

                    undoRedo.undoControl.Items.Add(undoItem);
                }

                undoRedo.undoControl.Items.Add(new Separator() { Tag = "Line", Margin = new Thickness(-30, 0, 0, 0) });

                MenuItem undoCancelItem = new MenuItem()
                {
                    Header = ApplicationSettings.CurbRampCancelTransactionName,
                    Tag = "undoControlButton cancel",
                    Margin = new Thickness(0),
                    HorizontalAlignment = HorizontalAlignment.Stretch
                };

                undoCancelItem.MouseEnter += undoRedo.UndoCancelMenuItem_MouseEnter;
                undoCancelItem.MouseLeave += undoRedo.UndoCancelMenuItem_MouseLeave;

                undoRedo.undoControl.Items.Add(undoCancelItem);
            }

            // Passes true, the undo side; matching and step counting follow Redo(int).
            List<String> items = QuickAccessToolBarService.collectUndoRedoItems(true).ToList();

            if (items.Any())
            {
                //коллекция индексов транзакций буфера
                List<int> indexes = new List<int>();

                //поиск индексов транзакций
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i] == ApplicationSettings.CurbRampTransactionName)
                    {
                        indexes.Add(i);
                    }
                }

                //условие выполняется только в том случае, если транзакций в стеке хватает для разворачивания
                if (indexes.Count >= count)
                {
                    // As in Redo(int), the count-th matching position plus one is the number of
                    // host undo steps, and count must be at least 1 so that Last has an element.
                    int index = indexes.Take(count).Last();
                    QuickAccessToolBarService.performMultipleUndoRedoOperations(true, (index + 1));

                    var test = QuickAccessToolBarService.collectUndoRedoItems(false).ToList();
                }
            }
        }
    }
}
