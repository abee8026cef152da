/*
 * Reads parameter definitions and values from a family type into EnvPlantingParameter entries, and
 * makes sure a planting parameter's image exists as an ImageType in the Revit document. Type
 * parameters are read straight from the FamilySymbol. Instance parameters need a temporary
 * FamilyInstance that is placed, read and then removed again. The three static negative ElementIds
 * identify synthetic X, Y and Z coordinate entries that do not exist as real Revit parameters.
 * Both readers use CommonUtils.IsMeasurableSpec to decide how to store each value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ImportList.Common;
using ImportList.UI.Views.DataBaseView.ViewEntities;

internal static class EnvParameterHelper
{
    /// <summary>
    /// These negative ids serve as the Id of the synthetic coordinate entries built in
    /// ReadInstanceParameters; nothing here looks them up in the document.
    /// </summary>
    public static ElementId BuiltInXCoordinateId = new ElementId(-100);
    public static ElementId BuiltInYCoordinateId = new ElementId(-200);
    public static ElementId BuiltInZCoordinateId = new ElementId(-300);

    /// <summary>
    /// Returns the ImageType id for the parameter's image, importing the file at ImageValue.Path
    /// when no id is stored yet. Returns InvalidElementId when neither the stored id nor the import
    /// yields an ImageType.
    /// </summary>
    public static ElementId EnsureImageType(Document doc, EnvPlantingParameter currentImageParameter)
    {
        const string temporaryImageName = "remove";
        var resultImageId = ElementId.InvalidElementId;
        var imageIsFoundInProject = false;
        ImageType resultImageType = null;
        // A stored, valid id wins and no import is tried, even if GetElement does not give back an
        // ImageType; in that case InvalidElementId is returned.
        if (currentImageParameter.ImageValue.ImageTypeId != null)
            if (!currentImageParameter.ImageValue.ImageTypeId.Equals(ElementId.InvalidElementId))
            {
                imageIsFoundInProject = true;
                resultImageType = doc.GetElement(currentImageParameter.ImageValue.ImageTypeId) as ImageType;
            }

        if (!imageIsFoundInProject)
            if (currentImageParameter.ImageValue.ImageSource != null)
                if (!string.IsNullOrEmpty(currentImageParameter.ImageValue.Path))
                {
                    // The import runs in its own transaction. If ImageType.Create throws, the
                    // exception is caught, the transaction is still committed and resultImageType
                    // stays null, so InvalidElementId is returned.
                    using (var transactionCreateImage = new Transaction(doc))
                    {
                        transactionCreateImage.Start(temporaryImageName);
                        try
                        {
                            ImageTypeOptions options =
                                new ImageTypeOptions(currentImageParameter.ImageValue.Path, false, ImageTypeSource.Import);
                            resultImageType = ImageType.Create(doc, options);
                            // Writing the new id back means the next call for the same parameter
                            // takes the lookup branch instead of importing the file again.
                            currentImageParameter.ImageValue.ImageTypeId = resultImageType.Id;
                        }
                        catch (Exception)
                        {
                        }

                        transactionCreateImage.Commit();
                    }
                }

        if (resultImageType != null) resultImageId = resultImageType.Id;
        return resultImageId;
    }

    public static List<EnvPlantingParameter> ReadFamilyParameters(FamilySymbol family)
    {
        var familyParameterValues = new List<EnvPlantingParameter>();
        // Each parameter gets one entry. Measurable specs are read as a raw double; otherwise a
        // non-empty AsString is used, then a non-empty AsValueString, and otherwise the value is
        // null. The last constructor argument is false here and true in ReadInstanceParameters.
        foreach (Parameter parameter in family.Parameters)
        {
            object parameterValue = null;
            if (CommonUtils.IsMeasurableSpec(parameter.Definition.UnitType))
                parameterValue = parameter.AsDouble();
            else if (!string.IsNullOrEmpty(parameter.AsString()))
                parameterValue = parameter.AsString();
            else if (!string.IsNullOrEmpty(parameter.AsValueString())) parameterValue = parameter.AsValueString();
            familyParameterValues.Add(new EnvPlantingParameter(family, parameter, parameterValue, false));
        }

        return familyParameterValues;
    }

    public static List<EnvPlantingParameter> ReadInstanceParameters(FamilySymbol family)
    {
        var doc = family.Document;

        var levels = new FilteredElementCollector(doc).OfClass(typeof(Level));
        // The temporary instance is hosted on the lowest level by project elevation.
        var lowlevel = levels.Cast<Level>().OrderBy(t => t.ProjectElevation).FirstOrDefault();

        var transactionCreateTempInstance = new Transaction(doc);
        // When the document is already modifiable the caller's transaction is used, and the
        // temporary instance is deleted at the end instead of rolled back.
        if (!doc.IsModifiable) transactionCreateTempInstance.Start("remove");

        // Revit requires a family symbol to be active before instances of it can be placed.
        if (!family.IsActive) family.Activate();

        // The template is placed at (1000, 1000, 1000) in internal units. Only its parameters are
        // read afterwards.
        var low = 1000;
        var template = doc.Create.NewFamilyInstance(new XYZ(low, low, low), family, lowlevel,
            Autodesk.Revit.DB.Structure.StructuralType.UnknownFraming);
        var instanceParameterValues = new List<EnvPlantingParameter>();
        foreach (Parameter parameter in template.Parameters)
        {
            object parameterValue = null;
            if (CommonUtils.IsMeasurableSpec(parameter.Definition.UnitType))
                parameterValue = parameter.AsDouble();
            else if (!string.IsNullOrEmpty(parameter.AsString()))
                parameterValue = parameter.AsString();
            else if (!string.IsNullOrEmpty(parameter.AsValueString())) parameterValue = parameter.AsValueString();
            instanceParameterValues.Add(new EnvPlantingParameter(family, parameter, parameterValue, true));
        }

        // If the family has a height entry, it supplies the data type and parameter type for the
        // three coordinate entries, so they share its units.
        var heightParameter = instanceParameterValues.FirstOrDefault(d => d.IsHeightParameter);
        // Stays null if the family has no height parameter.
        var heightParameterInTemplate = template.Parameters.Cast<Parameter>().FirstOrDefault(d => heightParameter != null && d.Id.Equals(heightParameter.Id));

        var additionalParameters = new List<Tuple<string, ElementId>>
        {
            new Tuple<string, ElementId>("Null Offset", BuiltInXCoordinateId),
            new Tuple<string, ElementId>("Standard Thickness", BuiltInYCoordinateId),
            new Tuple<string, ElementId>("Allen Index", BuiltInZCoordinateId)
        };

        foreach (var additionalParameter in additionalParameters)
        {
            var additionalParameterValue = new EnvPlantingParameter(doc, additionalParameter.Item1, false)
            {
                IsInstanceParameter = true,
                EnvParameterType = EnvParameterType.CoordinateParameter,
                Id = additionalParameter.Item2
            };
            // Without a height parameter, the coordinate entries keep whatever types the
            // EnvPlantingParameter constructor gave them.
            if (heightParameterInTemplate != null)
            {
                additionalParameterValue.ParameterDataType = heightParameterInTemplate.Definition.UnitType;
                additionalParameterValue.ParameterType = heightParameterInTemplate.Definition.ParameterType;
            }
            instanceParameterValues.Add(additionalParameterValue);
        }

        // Rolling back this method's own transaction undoes the template's creation. Inside a
        // caller's transaction, the template has to be deleted explicitly.
        if (transactionCreateTempInstance.HasStarted())
            transactionCreateTempInstance.RollBack();
        else
            doc.Delete(template.Id);

        // Only entries whose IsCoordinateParameter is true are returned; the other instance
        // parameters read above are dropped here.
        return instanceParameterValues.Where(d => d.IsCoordinateParameter).ToList();
    }
}
