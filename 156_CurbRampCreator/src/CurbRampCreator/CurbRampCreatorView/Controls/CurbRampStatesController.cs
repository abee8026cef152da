/*
 * Keeps the add-in's own undo and redo dropdowns in step with the host application's undo/redo
 * list when curb ramp transactions are undone or redone, one step or several at a time. Each
 * method first moves entries between UndoTransactionsCount and RedoTransactionsCount on
 * ApplicationSettings.CurbRampViewModel and switches the IsUndoEnabled and IsRedoEnabled flags. It
 * then clears both menus and rebuilds them from the new counts: one identically labelled item per
 * counted transaction, followed by a separator and a cancel item. Only after that does it read the
 * host's transaction names through QuickAccessToolBarService and ask it to perform enough steps to
 * reach the curb ramp entries. The view model is the only state the four methods share.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Linq;
using Autodesk.Revit.DB;
using UIFrameworkServices;
using System.Windows;
using CurbRampCreator.Handlers;

namespace CurbRampCreator.CurbRampCreatorView.Controls
{
    /// <summary>
    /// Static, so every call acts on the single view model held by ApplicationSettings; the
    /// overloads differ only in step size and in how far down the host list they reach.
    /// </summary>
    public static class CurbRampStatesController
    {
        /// <summary>
        /// Moves one transaction from the redo side to the undo side; because the undo count is at
        /// least 1 afterwards, the undo menu is rebuilt unconditionally while the redo menu is
        /// filled only if entries remain.
        /// </summary>
        static public void Redo()
        {
            // undoRedo exposes both dropdowns and the event handlers that every rebuilt item is
            // wired to.
            var undoRedo = ApplicationSettings.CurbRampViewModel.UndoRedoControl;

            // Tested before the increment, because going from 0 to 1 is the point where the undo
            // button has to come back on.
            if (ApplicationSettings.CurbRampViewModel.UndoTransactionsCount == 0)
            {
                ApplicationSettings.CurbRampViewModel.IsUndoEnabled = true;
            }

            // The counts move in pairs so their sum stays the same; for example, 2 undo and 3 redo
            // becomes 3 and 2.
            ApplicationSettings.CurbRampViewModel.UndoTransactionsCount++;
            ApplicationSettings.CurbRampViewModel.RedoTransactionsCount--;

            // Both menus are emptied first so the rebuild does not append to stale items, and the
            // loops below read the counts just updated.
            undoRedo.undoControl.Items.Clear();
            undoRedo.redoControl.Items.Clear();

            // Every item carries the same header, so entries differ only by their position in the
            // menu; an undo count of 3 yields three items.
            for (int i = 0; i < ApplicationSettings.CurbRampViewModel.UndoTransactionsCount; i++)
            {
                var window = new MenuItem()
                {
                    Header = ApplicationSettings.CurbRampTransactionName,
                    Tag = $"Curb Ramp Transaction",
                    Margin = new System.Windows.Thickness(0),
                };
                window.MouseEnter += undoRedo.UndoMenuItem_MouseEnter;
                window.MouseLeave += undoRedo.UndoMenuItem_MouseLeave;
                window.Click += undoRedo.UndoMenuItem_Click;
                undoRedo.undoControl.Items.Add(window);
            }

            // The separator and cancel item always follow the transaction items, so a non-empty
            // menu holds count + 2 entries.
            undoRedo.undoControl.Items.Add(new Separator()
            {
                Tag = $"Curb Ramp Creator",
                Margin = new System.Windows.Thickness(-30, 0, 0, 0)
            });

            // The cancel entry is stretched across the menu width and is wired for hover only
            // here.
            var undoCancel = new MenuItem()
            {
                Header = ApplicationSettings.CurbRampCancelTransactionName,
                Tag = $"Curb Ramp Transaction",
                Margin = new System.Windows.Thickness(0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
            };
            undoCancel.MouseEnter += undoRedo.UndoCancelMenuItem_MouseEnter;
            undoCancel.MouseLeave += undoRedo.UndoCancelMenuItem_MouseLeave;
            undoRedo.undoControl.Items.Add(undoCancel);

            // With nothing left to redo, the button is switched off and the redo menu stays empty,
            // with no separator or cancel item.
            if (ApplicationSettings.CurbRampViewModel.RedoTransactionsCount == 0)
            {
                ApplicationSettings.CurbRampViewModel.IsRedoEnabled = false;
            }
            else
            {
                for (int i = 0; i < ApplicationSettings.CurbRampViewModel.RedoTransactionsCount; i++)
                {
                    var window = new MenuItem()
                    {
                        Header = ApplicationSettings.CurbRampTransactionName,
                        Tag = $"Curb Ramp Transaction",
                        Margin = new System.Windows.Thickness(0),
                    };
                    window.MouseEnter += undoRedo.RedoMenuItem_MouseEnter;
                    window.MouseLeave += undoRedo.RedoMenuItem_MouseLeave;
                    window.Click += undoRedo.RedoMenuItem_Click;
                    undoRedo.redoControl.Items.Add(window);
                }

                undoRedo.redoControl.Items.Add(new Separator()
                {
                    Tag = $"Curb Ramp Creator",
                    Margin = new System.Windows.Thickness(-30, 0, 0, 0)
                });

                var redoCancel = new MenuItem()
                {
                    Header = ApplicationSettings.CurbRampCancelTransactionName,
                    Tag = $"Curb Ramp Transaction",
                    Margin = new System.Windows.Thickness(0),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
                };
                redoCancel.MouseEnter += undoRedo.RedoCancelMenuItem_MouseEnter;
                redoCancel.MouseLeave += undoRedo.RedoCancelMenuItem_MouseLeave;
                undoRedo.redoControl.Items.Add(redoCancel);
            }

            // The false flag is passed both here and to performMultipleUndoRedoOperations below;
            // Undo passes true to both calls.
            var revitTransactionNames = QuickAccessToolBarService.collectUndoRedoItems(false).ToList();

            // An empty name list skips the host call, so only the counters and menus change.
            if (revitTransactionNames.Any())
            {
                // IndexOf finds the first entry equal to the curb ramp transaction name, and
                // adding 1 turns that zero-based position into a step count that also covers any
                // other transactions above it. For names [X, R, R] the index is 1, giving 2 steps.
                // If the name is absent, IndexOf gives -1 and the count is 0.
                int revitTransactionCountForUndo = revitTransactionNames.IndexOf(ApplicationSettings.CurbRampTransactionName) + 1;

                QuickAccessToolBarService.performMultipleUndoRedoOperations(false, revitTransactionCountForUndo);
            }
        }

        /// <summary>
        /// Mirror of Redo(): moves one transaction from the undo side to the redo side, so the redo
        /// menu is always rebuilt and the undo menu only while entries remain.
        /// </summary>
        static public void Undo()
        {
            var undoRedo = ApplicationSettings.CurbRampViewModel.UndoRedoControl;

            // Checked before the increment so that a move from 0 to 1 re-enables the redo button.
            if (ApplicationSettings.CurbRampViewModel.RedoTransactionsCount == 0)
            {
                ApplicationSettings.CurbRampViewModel.IsRedoEnabled = true;
            }

            // For example, 3 undo and 2 redo becomes 2 and 3.
            ApplicationSettings.CurbRampViewModel.UndoTransactionsCount--;
            ApplicationSettings.CurbRampViewModel.RedoTransactionsCount++;

            undoRedo.undoControl.Items.Clear();
            undoRedo.redoControl.Items.Clear();

            // The redo side is rebuilt first here because it always holds at least one entry after
            // the shift.
            for (int i = 0; i < ApplicationSettings.CurbRampViewModel.RedoTransactionsCount; i++)
            {
                var window = new MenuItem()
                {
                    Header = ApplicationSettings.CurbRampTransactionName,
                    Tag = $"Curb Ramp Transaction",
                    Margin = new System.Windows.Thickness(0),
                };
                window.MouseEnter += undoRedo.RedoMenuItem_MouseEnter;
                window.MouseLeave += undoRedo.RedoMenuItem_MouseLeave;
                window.Click += undoRedo.RedoMenuItem_Click;
                undoRedo.redoControl.Items.Add(window);
            }

            undoRedo.redoControl.Items.Add(new Separator()
            {
                Tag = $"Curb Ramp Creator",
                Margin = new System.Windows.Thickness(-30, 0, 0, 0)
            });

            var redoCancel = new MenuItem()
            {
                Header = ApplicationSettings.CurbRampCancelTransactionName,
                Tag = $"Curb Ramp Transaction",
                Margin = new System.Windows.Thickness(0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
            };
            redoCancel.MouseEnter += undoRedo.RedoCancelMenuItem_MouseEnter;
            redoCancel.MouseLeave += undoRedo.RedoCancelMenuItem_MouseLeave;
            undoRedo.redoControl.Items.Add(redoCancel);

            // When the last undo entry is used up, the undo button turns off and its menu is left
            // empty.
            if (ApplicationSettings.CurbRampViewModel.UndoTransactionsCount == 0)
            {
                ApplicationSettings.CurbRampViewModel.IsUndoEnabled = false;
            }
            else
            {
                for (int i = 0; i < ApplicationSettings.CurbRampViewModel.UndoTransactionsCount; i++)
                {
                    var window = new MenuItem()
                    {
                        Header = ApplicationSettings.CurbRampTransactionName,
                        Tag = $"Curb Ramp Transaction",
                        Margin = new System.Windows.Thickness(0),
                    };
                    window.MouseEnter += undoRedo.UndoMenuItem_MouseEnter;
                    window.MouseLeave += undoRedo.UndoMenuItem_MouseLeave;
                    window.Click += undoRedo.UndoMenuItem_Click;
                    undoRedo.undoControl.Items.Add(window);
                }

                undoRedo.undoControl.Items.Add(new Separator()
                {
                    Tag = $"Curb Ramp Creator",
                    Margin = new System.Windows.Thickness(-30, 0, 0, 0)
                });

                var undoCancel = new MenuItem()
                {
                    Header = ApplicationSettings.CurbRampCancelTransactionName,
                    Tag = $"Curb Ramp Transaction",
                    Margin = new System.Windows.Thickness(0),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
                };
                undoCancel.MouseEnter += undoRedo.UndoCancelMenuItem_MouseEnter;
                undoCancel.MouseLeave += undoRedo.UndoCancelMenuItem_MouseLeave;
                undoRedo.undoControl.Items.Add(undoCancel);
            }

            // Uses the true flag, which matches the true passed to
            // performMultipleUndoRedoOperations two lines down.
            var revitTransactionNames = QuickAccessToolBarService.collectUndoRedoItems(true).ToList();
            if (revitTransactionNames.Any())
            {
                // Uses the same first-match arithmetic as Redo(): the position of the first curb
                // ramp entry plus one.
                int revitTransactionCountForUndo = revitTransactionNames.IndexOf(ApplicationSettings.CurbRampTransactionName) + 1;
                QuickAccessToolBarService.performMultipleUndoRedoOperations(true, revitTransactionCountForUndo);
            }
        }

        /// <summary>
        /// Counted form of Redo(). count is applied to both counters exactly as given, so callers
        /// keep it within the current RedoTransactionsCount.
        /// </summary>
        static public void Redo(int count)
        {
            var undoRedo = ApplicationSettings.CurbRampViewModel.UndoRedoControl;

            // Tested before the addition, so leaving an undo count of 0 turns the undo button on.
            if (ApplicationSettings.CurbRampViewModel.UndoTransactionsCount == 0)
            {
                ApplicationSettings.CurbRampViewModel.IsUndoEnabled = true;
            }

            // For example, 1 undo and 4 redo with count 3 becomes 4 and 1.
            ApplicationSettings.CurbRampViewModel.UndoTransactionsCount += count;
            ApplicationSettings.CurbRampViewModel.RedoTransactionsCount -= count;

            undoRedo.undoControl.Items.Clear();
            undoRedo.redoControl.Items.Clear();

            // The loop runs over the new total, so all undo items are recreated, not just the
            // count added.
            for (int i = 0; i < ApplicationSettings.CurbRampViewModel.UndoTransactionsCount; i++)
            {
                var window = new MenuItem()
                {
                    Header = ApplicationSettings.CurbRampTransactionName,
                    Tag = $"Curb Ramp Transaction",
                    Margin = new System.Windows.Thickness(0),
                };
                window.MouseEnter += undoRedo.UndoMenuItem_MouseEnter;
                window.MouseLeave += undoRedo.UndoMenuItem_MouseLeave;
                window.Click += undoRedo.UndoMenuItem_Click;
                undoRedo.undoControl.Items.Add(window);
            }

            undoRedo.undoControl.Items.Add(new Separator()
            {
                Tag = $"Curb Ramp Creator",
                Margin = new System.Windows.Thickness(-30, 0, 0, 0)
            });

            var undoCancel = new MenuItem()
            {
                Header = ApplicationSettings.CurbRampCancelTransactionName,
                Tag = $"Curb Ramp Transaction",
                Margin = new System.Windows.Thickness(0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
            };
            undoCancel.MouseEnter += undoRedo.UndoCancelMenuItem_MouseEnter;
            undoCancel.MouseLeave += undoRedo.UndoCancelMenuItem_MouseLeave;
            undoRedo.undoControl.Items.Add(undoCancel);

            // Disables redo and leaves its menu empty once every redo entry has been moved.
            if (ApplicationSettings.CurbRampViewModel.RedoTransactionsCount == 0)
            {
                ApplicationSettings.CurbRampViewModel.IsRedoEnabled = false;
            }
            else
            {
                for (int i = 0; i < ApplicationSettings.CurbRampViewModel.RedoTransactionsCount; i++)
                {
                    var window = new MenuItem()
                    {
                        Header = ApplicationSettings.CurbRampTransactionName,
                        Tag = $"Curb Ramp Transaction",
                        Margin = new System.Windows.Thickness(0),
                    };
                    window.MouseEnter += undoRedo.RedoMenuItem_MouseEnter;
                    window.MouseLeave += undoRedo.RedoMenuItem_MouseLeave;
                    window.Click += undoRedo.RedoMenuItem_Click;
                    undoRedo.redoControl.Items.Add(window);
                }

                undoRedo.redoControl.Items.Add(new Separator()
                {
                    Tag = $"Curb Ramp Creator",
                    Margin = new System.Windows.Thickness(-30, 0, 0, 0)
                });

                var redoCancel = new MenuItem()
                {
                    Header = ApplicationSettings.CurbRampCancelTransactionName,
                    Tag = $"Curb Ramp Transaction",
                    Margin = new System.Windows.Thickness(0),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
                };
                redoCancel.MouseEnter += undoRedo.RedoCancelMenuItem_MouseEnter;
                redoCancel.MouseLeave += undoRedo.RedoCancelMenuItem_MouseLeave;
                undoRedo.redoControl.Items.Add(redoCancel);
            }

            // Reads the host list with false, the same flag passed to the host call below.
            var revitTransactionNames = QuickAccessToolBarService.collectUndoRedoItems(false).ToList();

            if (revitTransactionNames.Any())
            {
                // Records the position of every entry matching the curb ramp name, not just the
                // first, because the count-th match is needed.
                List<int> index = new List<int>();
                for (int i = 0; i < revitTransactionNames.Count; i++)
                {
                    if (revitTransactionNames[i] == ApplicationSettings.CurbRampTransactionName)
                    {
                        index.Add(i);
                    }
                }

                // If the host list holds fewer matches than count, no host call is made, even
                // though the counters and menus have already moved.
                if (index.Count >= count)
                {
                    // Gives the position of the count-th match; for names [R, X, R, R] the index
                    // list is [0, 2, 3], and count 2 takes [0, 2], whose last value is 2.
                    int revitTransactionCountForRedo = index.Take(count).Last();

                    // Adding 1 turns that position into a step count covering every entry up to
                    // it, including other transactions in between; this is 3 in the example.
                    QuickAccessToolBarService.performMultipleUndoRedoOperations(false, revitTransactionCountForRedo + 1);
                }
            }
        }
        /// <summary>
        /// Counted form of Undo(), mirroring Redo(int): it shifts count entries to the redo side,
        /// rebuilds both menus, then steps the host undo list past the count-th curb ramp entry.
        /// </summary>
        static public void Undo(int count)
        {
            var undoRedo = ApplicationSettings.CurbRampViewModel.UndoRedoControl;

            // Checked before the addition so that redo is re-enabled when it was empty.
            if (ApplicationSettings.CurbRampViewModel.RedoTransactionsCount == 0)
            {
                ApplicationSettings.CurbRampViewModel.IsRedoEnabled = true;
            }

            // For example, 4 undo and 0 redo with count 2 becomes 2 and 2, and the check above
            // turns redo on.
            ApplicationSettings.CurbRampViewModel.UndoTransactionsCount -= count;
            ApplicationSettings.CurbRampViewModel.RedoTransactionsCount += count;

            undoRedo.undoControl.Items.Clear();
            undoRedo.redoControl.Items.Clear();

            // The whole redo menu is recreated from the new total, which is at least 1 when count
            // is positive.
            for (int i = 0; i < ApplicationSettings.CurbRampViewModel.RedoTransactionsCount; i++)
            {
                var window = new MenuItem()
                {
                    Header = ApplicationSettings.CurbRampTransactionName,
                    Tag = $"Curb Ramp Transaction",
                    Margin = new System.Windows.Thickness(0),
                };
                window.MouseEnter += undoRedo.RedoMenuItem_MouseEnter;
                window.MouseLeave += undoRedo.RedoMenuItem_MouseLeave;
                window.Click += undoRedo.RedoMenuItem_Click;
                undoRedo.redoControl.Items.Add(window);
            }

            undoRedo.redoControl.Items.Add(new Separator()
            {
                Tag = $"Curb Ramp Creator",
                Margin = new System.Windows.Thickness(-30, 0, 0, 0)
            });

            var redoCancel = new MenuItem()
            {
                Header = ApplicationSettings.CurbRampCancelTransactionName,
                Tag = $"Curb Ramp Transaction",
                Margin = new System.Windows.Thickness(0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
            };
            redoCancel.MouseEnter += undoRedo.RedoCancelMenuItem_MouseEnter;
            redoCancel.MouseLeave += undoRedo.RedoCancelMenuItem_MouseLeave;
            undoRedo.redoControl.Items.Add(redoCancel);

            // The undo menu is disabled and left empty once all entries have been undone.
            if (ApplicationSettings.CurbRampViewModel.UndoTransactionsCount == 0)
            {
                ApplicationSettings.CurbRampViewModel.IsUndoEnabled = false;
            }
            else
            {
                for (int i = 0; i < ApplicationSettings.CurbRampViewModel.UndoTransactionsCount; i++)
                {
                    var window = new MenuItem()
                    {
                        Header = ApplicationSettings.CurbRampTransactionName,
                        Tag = $"Curb Ramp Transaction",
                        Margin = new System.Windows.Thickness(0),
                    };
                    window.MouseEnter += undoRedo.UndoMenuItem_MouseEnter;
                    window.MouseLeave += undoRedo.UndoMenuItem_MouseLeave;
                    window.Click += undoRedo.UndoMenuItem_Click;
                    undoRedo.undoControl.Items.Add(window);
                }

                undoRedo.undoControl.Items.Add(new Separator()
                {
                    Tag = $"Curb Ramp Creator",
                    Margin = new System.Windows.Thickness(-30, 0, 0, 0)
                });

                var undoCancel = new MenuItem()
                {
                    Header = ApplicationSettings.CurbRampCancelTransactionName,
                    Tag = $"Curb Ramp Transaction",
                    Margin = new System.Windows.Thickness(0),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
                };
                undoCancel.MouseEnter += undoRedo.UndoCancelMenuItem_MouseEnter;
                undoCancel.MouseLeave += undoRedo.UndoCancelMenuItem_MouseLeave;
                undoRedo.undoControl.Items.Add(undoCancel);
            }

            // Reads with true, matching the true passed to performMultipleUndoRedoOperations
            // below.
            var revitTransactionNames = QuickAccessToolBarService.collectUndoRedoItems(true).ToList();
            if (revitTransactionNames.Any())
            {
                // Builds the same list of matching positions as Redo(int), read here from the true
                // list.
                List<int> index = new List<int>();
                for (int i = 0; i < revitTransactionNames.Count; i++)
                {
                    if (revitTransactionNames[i] == ApplicationSettings.CurbRampTransactionName)
                    {
                        index.Add(i);
                    }
                }

                // When fewer matches exist than count, the host list is left untouched.
                if (index.Count >= count)
                {
                    // For names [R, R, X, R] with count 3, the index list is [0, 1, 3] and this
                    // yields 3.
                    int revitTransactionCountForUndo = index.Take(count).Last();

                    // Passes position plus one, which is 4 steps in the example, so the host also
                    // undoes the unrelated X lying between the curb ramp entries.
                    QuickAccessToolBarService.performMultipleUndoRedoOperations(true, revitTransactionCountForUndo + 1);

                    QuickAccessToolBarService.collectUndoRedoItems(false).ToList();
                }
            }
        }
    }
}
