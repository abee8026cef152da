/*
 * Decides whether side walls should be added, using a per-document answer stored in
 * DontAskParameter or, if none is stored yet, a dialog. If the user ticks the don't-ask option,
 * the Yes or No answer is written back so later calls return at once.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Windows.Forms;
using WalEditorAdvanced.Enums;
using WalEditorAdvanced.Forms;
using WalEditorAdvanced.ParameterWork;
using WalEditorAdvanced.PointsWork;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.General
{
    static class NeighbourWallJoiner
    {
        static private bool IsAddSideWalls(Document doc)
        {
            DontAskParameter ask = new DontAskParameter(doc, true);
            string refresh = ask.Read();
            // A stored Needs.AddSizeWalls answer returns false without showing the dialog.
            if (refresh == Needs.AddSizeWalls) return false;
            if (refresh == Needs.WhatToDo)
            {
                MBAskAddNeib msgButtons = new MBAskAddNeib();
                DialogResult result = msgButtons.ShowDialog();

                // The answer is written only when don't-ask is ticked. Otherwise the dialog
                // appears again on the next call.
                if (msgButtons.isDontAsk)
                {
                    if (result == DialogResult.Yes)
                    {
                        ask.Write(Needs.DontAddSideWalls);
                        return true;
                    }
                    if (result == DialogResult.No)
                    {
                        ask.Write(Needs.AddSizeWalls);
                        return false;
                    }
                }
                // Without don't-ask, only No returns false. Yes or a closed dialog fall through to
                // true.
                if (result == DialogResult.No) return false;
            }
            return true;
        }
        static private void LookNeighbours(List<Wall> oldWalls,
                                PairLftRght old, Fn.TouchPlaceValue stateOfMixed, Cutting cutting, PairLftRght firstOldWall)
        {
        }

    }
}
