/*
 * RebuilderEE rebuilds family instances from prepared wall profiles inside one transaction group.
 * WallProfileCreatolGetter prepares those profiles. Execute calls Utility.RebuildAndCreateFi with
 * the stored manager and profiles. On an exception it rolls the group back and shows the message.
 * In every case it closes the progress form, assimilates the group if it is still started and
 * restarts the updaters.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using System;
using System.Collections.Generic;
using System.Linq;

using WalEditorAdvanced.Common;
using WalEditorAdvanced.General;
using WalEditorAdvanced.Forms;

using WalEditorAdvancedData;

using WallCastCreator.Common;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.ExternalEventsAndOther
{
    internal class RebuilderEE : IExternalEventHandler
    {
        private Document doc;
        private CuttingManager cuttingManager;
        private List<WallProfileCreator> pnts;
        private frmProgress form;
        public RebuilderEE(CuttingManager cutting, List<WallProfileCreator> pnts, frmProgress form)
        {
            cuttingManager = cutting;
            this.pnts = pnts;
            this.form = form;
        }
        public void Execute(UIApplication app)
        {
            doc = app.ActiveUIDocument.Document;
            TransactionGroup transMetamorphis = new TransactionGroup(doc, "Перестроение инстенсов после изменений"); transMetamorphis.Start();
            try
            {
                Utility.RebuildAndCreateFi(app, pnts, cuttingManager, false, false, false);
            }
            catch (Exception e) { transMetamorphis.RollBack(); TaskDialog.Show(GetName(), e.Message); }
            finally { form?.Close(); if (transMetamorphis.GetStatus() == TransactionStatus.Started) transMetamorphis.Assimilate(); Transmitter.listUpdaterController.Run(doc, true); }
        }
        public string GetName()
        {
            return GetType().Name;
        }
    }
    internal static partial class WallProfileCreatolGetter
    {
        public static List<WallProfileCreator> Run(UIApplication app, CuttingManager cutting)
        {
            List<WallProfileCreator> pnts = Utility.GetPoints(cutting);
            // Trackers are saved after the profiles are taken, so the stored tracker points
            // describe the walls as they are now.
            cutting.listCutting.ForEach(c => c.wallAndFis.Select(w => w.Item1).ToList().ForEach(SaveWallTrackerParametersToStorage.SaveToStorage));
            return pnts;
        }
    }
}
