/*
 * Creates family thumbnail images for the element types that carry a plant mix value, then
 * refreshes the cached id of the thumbnail parameter. Run reads the active document and collects
 * those types. If none of them has a thumbnail, all are processed. Otherwise the user is asked
 * whether to recreate the existing ones, and a No keeps only the types that still lack one.
 * Nothing happens when the list ends up empty.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FamilyThumbnail;
using FamilyThumbnail.UI.ImageCreation.ViewModel.Enums;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class FamilyThumbnailJob : IStartupHandler
    {
        private readonly IElementProcessor _projectParameterManager;

        private readonly IRunPrecondition _familyThumbnailRecreateImagesProcessPresenter;

        /// <summary>
        /// Both fields are set at the start of Run and used by the helper methods afterwards, so
        /// those helpers must not be called before Run.
        /// </summary>
        private Document _document;

        private UIApplication _uiApplication;

        public FamilyThumbnailJob(IElementProcessor projectParameterManager, IRunPrecondition familyThumbnailRecreateImagesProcessPresenter)
        {
            _projectParameterManager = projectParameterManager;
            _familyThumbnailRecreateImagesProcessPresenter = familyThumbnailRecreateImagesProcessPresenter;
        }

        public void Run(UIApplication uiApplication)
        {
            SetApplicationAndDocument(uiApplication);
            IList<ElementType> familyTypes = GetFamilyTypes();
            IList<ElementType> familyTypesToProcess = GetElementTypesToProcess(familyTypes);
            if (!familyTypesToProcess.Any())
            {
                return;
            }
            FamilyThumbnailOptions options = new FamilyThumbnailOptions
            {
                Types = familyTypesToProcess,
                DetailLevel = ViewDetailLevel.Fine,
                DisplayStyle = DisplayStyle.Realistic,
                ViewDirection = ViewDirection.FrontLeft,
                ImagesFolderPath = string.Empty,
                UseDefaultFamilyThumbnailFolder = true
            };
            // After the images are set, the thumbnail parameter id is looked up again, so the
            // resolver's later checks see the document as it now stands.
            FamilyThumbnailRun.SetImages(_document, options);
            _projectParameterManager.ResolveThumbnailParameter(_document);
        }

        private void SetApplicationAndDocument(UIApplication uiApplication)
        {
            _uiApplication = uiApplication;
            _document = uiApplication.ActiveUIDocument.Document;
        }

        private IList<ElementType> GetFamilyTypes()
        {
            return (from ElementType familyType in new FilteredElementCollector(_document).WhereElementIsElementType().Cast<ElementType>()
                    where _projectParameterManager.HasPlantMix(familyType)
                    select familyType).ToList();
        }

        /// <summary>
        /// Example: five plant-mix types, two of them with thumbnails. The user is asked; a Yes
        /// returns all five, and a No returns the three without one.
        /// </summary>
        private IList<ElementType> GetElementTypesToProcess(IList<ElementType> familyTypes)
        {
            if (!familyTypes.Any((ElementType familyType) => _projectParameterManager.HasFamilyThumbnail(familyType)))
            {
                return familyTypes.ToList();
            }
            if (AskUserAboutRecreationOfThumbnails())
            {
                return familyTypes.ToList();
            }
            return (from ElementType familyType in familyTypes
                    where !_projectParameterManager.HasFamilyThumbnail(familyType)
                    select familyType).ToList();
        }

        private bool AskUserAboutRecreationOfThumbnails()
        {
            return _familyThumbnailRecreateImagesProcessPresenter.ShowRecreateImagesPrompt(_uiApplication);
        }
    }
