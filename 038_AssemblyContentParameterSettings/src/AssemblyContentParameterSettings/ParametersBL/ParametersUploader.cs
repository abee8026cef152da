using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using AssemblyContentParameterSettings.AssemblyContentParameterWPF;
using AssemblyContentParameterSettings.Common;
using AssemblyContentParameterSettings.Messages;

namespace AssemblyContentParameterSettings.ParametersBL
{
    /// <summary>
    /// Collects the parameters the settings window offers: the general parameters, then the custom
    /// parameters of the project's editable families (read from the families on request, and kept
    /// in the project's settings storage as JSON between runs).
    /// </summary>
    public class ParametersUploader
    {
        private readonly Document document;
        private readonly Window parentWindow;
        private List<FamlParameter> allParameters = new List<FamlParameter>();
        private List<Family> familiesToCheck = new List<Family>();
        private SettingItem selectedMeasure;

        public ParametersUploader(Document document, Window parent)
        {
            this.document = document;
            this.parentWindow = parent;
        }

        public List<FamlParameter> AllParameters
        {
            get { return allParameters; }
            set { allParameters = value; }
        }

        /// <summary>
        /// Whether the custom (family) parameters are offered besides the general ones.
        /// </summary>
        public bool IsCustomParametersEnabled { get; set; }

        /// <summary>
        /// Keeps the filter the user chose in the customization form (all, type or instance parameters).
        /// </summary>
        internal void SetSelectedMeasure(SettingItem measure)
        {
            selectedMeasure = measure;
        }

        /// <summary>
        /// Fast path: the general parameters and the custom parameters kept by the last UpdateJob; no
        /// family is opened.
        /// </summary>
        public void StartJob()
        {
            allParameters = ParameterUtils.GetAllParameters();
            string json = StorageUtils.GetCurrentJSONstringForFamilyParameters(document);
            if (json != null)
            {
                allParameters.AddRange(JsonConvert.DeserializeObject<List<FamlParameter>>(json));
            }

            FilterParameters();
        }

        /// <summary>
        /// Reads the custom parameters of every editable family again, behind the progress window, and
        /// keeps them in the project for the next StartJob.
        /// </summary>
        public void UpdateJob()
        {
            allParameters = ParameterUtils.GetAllParameters();
            familiesToCheck = new FilteredElementCollector(document).OfClass(typeof(Family)).Cast<Family>()
                .Where(f => f.IsEditable && !f.IsInPlace).ToList();

            var progress = new FamilyLoaderProgress(1, 0, familiesToCheck.Count + 1);
            progress.Owner = parentWindow;
            progress.ContentRendered += Progress_ContentRendered;
            progress.ShowDialog();

            var customParameters = allParameters.Where(p => p.GlobalType == GlobalType.Custom).ToList();
            StorageUtils.SetCurrentJSONstringForFamilyParameters(document, JsonConvert.SerializeObject(customParameters));
            FilterParameters();
        }

        /// <summary>
        /// Runs once the progress window is drawn: reads the families one by one, skipping any that
        /// fails, until all are read or the window is closed.
        /// </summary>
        private void Progress_ContentRendered(object sender, EventArgs e)
        {
            var progress = (FamilyLoaderProgress)sender;
            document.Application.FailuresProcessing += DeleteWarning.EditFamilyWarnings;
            for (int i = 0; i < familiesToCheck.Count; i++)
            {
                try
                {
                    allParameters.AddRange(GetFamilyCustomParameters(familiesToCheck[i]));
                }
                catch (Exception)
                {
                    // a family that cannot be opened is skipped
                }

                progress.UpdateStatus(i + 2);
                if (progress.ProcessCancelled)
                {
                    break;
                }
            }

            document.Application.FailuresProcessing -= DeleteWarning.EditFamilyWarnings;
            progress.JobCompleted();
        }

        /// <summary>
        /// The parameters a family defines itself (no built-in parameter), as instance or type
        /// parameters of that family.
        /// </summary>
        private List<FamlParameter> GetFamilyCustomParameters(Family family)
        {
            var result = new List<FamlParameter>();
            var familyDocument = document.EditFamily(family);
            foreach (FamilyParameter familyParameter in familyDocument.FamilyManager.Parameters)
            {
                var definition = familyParameter.Definition as InternalDefinition;
                if (definition == null || definition.BuiltInParameter == BuiltInParameter.INVALID)
                {
                    var parameter = new FamlParameter
                    {
                        Name = familyParameter.Definition.Name,
                        Id = familyParameter.Id.ToString(),
                        ElementId = familyParameter.Id,
                        ParameterType = familyParameter.IsShared ? ParameterType.Shared : ParameterType.Family,
                        IsIntanceParameterForFamily = familyParameter.IsInstance,
                        GlobalType = GlobalType.Custom,
                        FamilyName = family.Name,
                        IsSeparateNeeded = true
                    };
                    if (family.FamilyCategory != null)
                    {
                        parameter.FamilyCategoryName = family.FamilyCategory.Name;
                    }

                    result.Add(parameter);
                }
            }

            familyDocument.Close(false);
            return result;
        }

        /// <summary>
        /// One parameter per name: where names meet, the higher sort ratio wins (family before shared
        /// before project before general); the general parameters stay first.
        /// </summary>
        private void FilterParameters()
        {
            allParameters = allParameters
                .GroupBy(p => p.Name)
                .Select(g => g.OrderByDescending(p => p.SortRatio).First())
                .OrderBy(p => p.GlobalType == GlobalType.General ? 0 : 1)
                .ToList();
        }
    }
}
