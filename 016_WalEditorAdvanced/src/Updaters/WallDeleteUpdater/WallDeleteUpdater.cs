using System;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using System.Diagnostics.Tracing;
using static System.Net.Mime.MediaTypeNames;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Structure;
using WalEditorAdvanced.Common;
using WalEditorAdvancedData;
using WalEditorAdvancedServices;
using WalEditorAdvanced.IoC;

namespace WalEditorAdvanced.Updaters.WallDeleteUpdater
{
    // Clase para manejar la actualización
    internal class WallDeleteUpdater : IUpdater
    {
        /// <summary>
        /// The GUID must stay fixed, because Revit identifies the registered updater by it together
        /// with the add-in id.
        /// </summary>
        private readonly UpdaterId m_updaterId; // Identificador único del actualizador
        // Variable que nos ayuda a saber si el archivo está en la nube
        private bool m_bIsWorksharingContext = false;

        public WallDeleteUpdater(UIControlledApplication application)
        {
            m_updaterId = new UpdaterId(application.ActiveAddInId, new Guid("A4B9A2D3-1A2B-4C3D-8E9F-123456789ABC"));

            // Des/Activa el uso del Updater cuando se sincronice con la nube
            application.ControlledApplication.DocumentSynchronizingWithCentral += ControlledApplication_DocumentSynchronizingWithCentral;
            application.ControlledApplication.DocumentSynchronizedWithCentral += ControlledApplication_DocumentSynchronizedWithCentral;
        }

        /// <summary>
        /// Revit's call returns at the first await; exceptions before it reach Revit, and exceptions
        /// after that point are not seen by Revit.
        /// </summary>
        public void Execute(UpdaterData data)
        {
            Task task = ExecuteAsync(data);
            if (task.IsFaulted)
            {
                task.GetAwaiter().GetResult();
            }
        }


        public async Task ExecuteAsync(UpdaterData data)
        {

            var doc = data.GetDocument();
            // Passive mode turns the updater off completely, including the deletion of hosted
            // instances below.
            if (Transmitter.listUpdaterController.GetState(doc, false) == UpdaterState.Stopped)
            {
                return;
            }
            CuttingManager cuttingManager;
            // Hosted instances are deleted inside the updater's own transaction before validation,
            // so they are removed even when the rebuild is not allowed.
            WallDeleteUpdaterHandler.Run(data, out cuttingManager);

            // Realiza una validación para saber si se dan las condiciones necesarias para que se ejecute el desencadentador
            bool allowExecute = IoCContainer.UpdaterDeleteDataValidator.isValidData(data, m_bIsWorksharingContext);
            if (!allowExecute)
            {
                return;
            }

            // Stops the updaters so the rebuild's own edits do not retrigger them; the external
            // event turns them back on when it finishes.
            Transmitter.listUpdaterController.Stop(doc, false);

            RebuilderFamilyInstnceToAbandonedWallExternalEvent dataProcessing = new RebuilderFamilyInstnceToAbandonedWallExternalEvent(cuttingManager, data.GetDeletedElementIds());
            ExternalEvent exEvent = ExternalEvent.Create(dataProcessing);

            // Raise only queues the handler; Revit runs it once the API context is free, not
            // within this change.
            await Task.Run(() => exEvent.Raise());

        }
        // Método para devolver la identificación del Actualizador
        public UpdaterId GetUpdaterId()
        {
            return m_updaterId;
        }
        public ChangePriority GetChangePriority()
        {
            // Annotations is just the priority group Revit uses to order this updater against
            // others.
            return ChangePriority.Annotations;
        }
        // Método para devolver el nombre del desencadenador
        public string GetUpdaterName()
        {
            return "reacondiciona";
        }
        // Método para devolver información extra del desencadenador
        public string GetAdditionalInformation()
        {
            return "Destruye forzosamente los huecos ascociados a un muro y lo reconstruye " +
            "asociando al muro restante de la secuencia o anulando el hueco";
        }

        private void ControlledApplication_DocumentSynchronizingWithCentral(object sender, DocumentSynchronizingWithCentralEventArgs e)
        {
            // Set for the whole sync so the validator can tell deletions that come from
            // synchronising with central.
            m_bIsWorksharingContext = true;
        }
        private void ControlledApplication_DocumentSynchronizedWithCentral(object sender, DocumentSynchronizedWithCentralEventArgs e)
        {
            m_bIsWorksharingContext = false;
        }
    }

   
}
