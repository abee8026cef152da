/*
 * Finds which row of a ribbon panel holds a button with a given Id. It scans the panel's row
 * panels in order and returns the first whose direct buttons include that Id, and throws if none
 * does.
 */
using Autodesk.Windows;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class RibbonRowFinder {
    public static Autodesk.Windows.RibbonRowPanel FindRowContainingButton(string buttonId, Autodesk.Windows.RibbonPanel panel) {
        var rowPanels = new System.Collections.Generic.List<Autodesk.Windows.RibbonRowPanel>();
        foreach (var item in panel.Source.Items) {
            if (item is Autodesk.Windows.RibbonRowPanel) {
                rowPanels.Add(item as Autodesk.Windows.RibbonRowPanel);
            }
        }
        // Keeps only objects whose runtime type is exactly RibbonRowPanel, so subclasses are
        // skipped even though the is test above accepted them.
        var exactRowPanels = rowPanels.Where((candidatePanel) => candidatePanel.GetType() == typeof(Autodesk.Windows.RibbonRowPanel)).Cast<Autodesk.Windows.RibbonRowPanel>().ToList();
        System.Collections.Generic.List<Autodesk.Windows.RibbonButton> buttons;
        foreach (Autodesk.Windows.RibbonRowPanel rowPanel in exactRowPanels) {
            buttons = new System.Collections.Generic.List<Autodesk.Windows.RibbonButton>();
            foreach (Autodesk.Windows.RibbonItem rowItem in rowPanel.Items) {
                if (rowItem is Autodesk.Windows.RibbonButton) {
                    buttons.Add(rowItem as Autodesk.Windows.RibbonButton);
                }
            }
            // Applies the same exact-type filter to buttons. Subclasses of RibbonButton and items
            // nested deeper in a row are not searched.
            var exactButtons = buttons.Where((candidateButton) => candidateButton.GetType() == typeof(Autodesk.Windows.RibbonButton)).Cast<Autodesk.Windows.RibbonButton>().ToList();
            foreach (Autodesk.Windows.RibbonItem button in exactButtons) {
                // A binary, case-sensitive match. The VB comparison treats a null Id as equal to
                // an empty buttonId.
                if (Operators.CompareString(button.Id, buttonId, false) == 0) {
                    return rowPanel;
                }
            }
        }
        // Reached only when no row holds a matching button.
        throw new System.Exception(StringDecoder.jb(1483201622));
    }
}
