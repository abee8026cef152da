/*
 * Builds parameter lists for family types and attaches image types to parameters.
 * ReadFamilyParameters reads a FamilySymbol's own parameters. BuildFamilyParameters places a
 * temporary instance so it can read instance parameters as well, adds three coordinate entries
 * tagged by fixed ids, and then rolls the placement back. CreateParameterImageType reuses the
 * ImageType stored on a parameter or creates a linked one from the parameter's file path.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using ImportList.UI.Views.DataBaseView.ViewEntities;
using System.Collections.Generic;
using System.Linq;

internal static class PlantingParameterHelper
{
    /// <summary>
    /// Fixed ids tag the three coordinate pseudo-parameters that BuildFamilyParameters adds, one
    /// per axis.
    /// </summary>
    public static ElementId CoordinateXId = new ElementId(-100);
    public static ElementId CoordinateYId = new ElementId(-200);
    public static ElementId CoordinateZId = new ElementId(-300);



    public static ElementId CreateParameterImageType(Document doc, EnvPlantingParameter parameter)
    {
        var id = ElementId.InvalidElementId;
        var isTypeExist = false;
        ImageType iconType = null;
        
        // An id that is set and valid counts as an existing type even if it no longer resolves to
        // an ImageType. In that case the result is InvalidElementId and nothing is created.
        if (parameter.ImageValue.ImageTypeId != null)
        {
            if (!parameter.ImageValue.ImageTypeId.Equals(ElementId.InvalidElementId))
            {
                isTypeExist = true;
                iconType = doc.GetElement(parameter.ImageValue.ImageTypeId) as ImageType;
            }
        }




        if (!isTypeExist)
        {
            if (parameter.ImageValue.ImageSource != null)
            {
                if (!string.IsNullOrEmpty(parameter.ImageValue.Path))
                {
                    // A new type is created only when there is both an image source and a
                    // non-empty path, inside its own transaction. The new id is written back to
                    // the parameter so that later calls reuse it.
                    using (var transaction = new Transaction(doc))
                    {
                        transaction.Start("Create im type");
                        try
                        {
                            // The image is linked to the file at its absolute path rather than
                            // embedded.
                            var imageTypeOptions = new ImageTypeOptions(parameter.ImageValue.Path, false, ImageTypeSource.Link);
                            iconType = Autodesk.Revit.DB.ImageType.Create(doc, imageTypeOptions);
                            parameter.ImageValue.ImageTypeId = iconType.Id;
                        }
                        catch (System.Exception ex)
                        {
                        }
                        transaction.Commit();
                    }
                }
            }
        }

        if (iconType != null)
        {
            id = iconType.Id;
        }

        return id;
    }


    public static List<EnvPlantingParameter> ReadFamilyParameters(FamilySymbol fs)
    {
        var result = new List<EnvPlantingParameter>();
        foreach (Parameter p in fs.Parameters)
        {

            object value = null;
            // The value is chosen in order: a measurable spec gives the raw double from AsDouble;
            // otherwise a non-empty AsString; otherwise a non-empty AsValueString; otherwise null.
            if (UnitUtils.IsMeasurableSpec(p.Definition.GetDataType()))
            {
                value = p.AsDouble();
            }
            else if (!string.IsNullOrEmpty(p.AsString()))
            {
                value = p.AsString();
            }
            else if (!string.IsNullOrEmpty(p.AsValueString()))
            {
                value = p.AsValueString();
            }
            var envParameter = new EnvPlantingParameter(fs, p, value, false);
            result.Add(envParameter);
        }





        var categoryNameParameter = result.FirstOrDefault(x => x.Name.ToUpper().Equals("CATEGORY NAME"));






        var familyCategoryParameter = fs.Parameters.Cast<Parameter>().FirstOrDefault(x => x.Id.IntegerValue.Equals((int)BuiltInParameter.ELEM_CATEGORY_PARAM));



        return result;
    }
    public static List<EnvPlantingParameter> BuildFamilyParameters(FamilySymbol fs)
    {
        var doc = fs.Document;
        var firstLevel = new FilteredElementCollector(doc)
                    .OfClass(typeof(Level))
                    .Cast<Level>()
                    .OrderBy(x => x.ProjectElevation)
                    .FirstOrDefault();
        var transaction = new Transaction(doc);
        // A transaction is started only when none is open. When the caller already has one open,
        // the caller's transaction owns the temporary instance and its rollback.
        if (!doc.IsModifiable)
            transaction.Start("ValuesViewModel: Families Refresh");

        // A symbol must be active before an instance of it can be placed.
        if (!fs.IsActive)
            fs.Activate();
        
        // The instance is placed at 1000 internal units on each axis, on the lowest level, only so
        // that its instance parameters can be read.
        var insertionPointOffset = 1000;
        var fi = doc.Create.NewFamilyInstance(
            new XYZ(insertionPointOffset, insertionPointOffset, insertionPointOffset), fs, firstLevel,
            StructuralType.UnknownFraming);






        var fsParameters = new List<EnvPlantingParameter>();
        foreach (Parameter p in fi.Parameters)
        {
            object value = null;
            if (UnitUtils.IsMeasurableSpec(p.Definition.GetDataType()))
            {
                value = p.AsDouble();
            }
            else if (!string.IsNullOrEmpty(p.AsString()))
            {
                value = p.AsString();
            }
            else if (!string.IsNullOrEmpty(p.AsValueString()))
            {
                value = p.AsValueString();
            }
            fsParameters.Add(new EnvPlantingParameter(fs, p, value, true));
        }
        const string categoryName = "CATEGORY NAME";
        var categoryNameParameter = fsParameters.FirstOrDefault(x => x.Name.ToUpper().Equals(categoryName));

        // The first parameter of Length data type supplies the data type given to the three
        // coordinate entries.
        var firstElevationParamMayBe = fi.Parameters.Cast<Parameter>().FirstOrDefault(x => x.Definition.GetDataType().Equals(SpecTypeId.Length));

        var mayBeChoosedCoordinateParameters = new List<(string ParameterName, ElementId ParameterId)>()
        {
            ("Level_Relative_Elevation", CoordinateXId)
            ,("Host_Level_Relative_Elevation", CoordinateYId)
            ,("Instance_Level_Relative_Elevation", CoordinateZId)
        };

        foreach (var item in mayBeChoosedCoordinateParameters)
        {
            var instanceEnvParam = new EnvPlantingParameter(doc, item.ParameterName, false);
            instanceEnvParam.IsInstanceParameter = true;
            instanceEnvParam.EnvParameterType = ImportList.Common.EnvParameterType.CoordinateParameter;
            instanceEnvParam.Id = item.ParameterId;
            instanceEnvParam.ParameterDataType = firstElevationParamMayBe.Definition.GetDataType();
            fsParameters.Add(instanceEnvParam);
        }





        // Rolling back removes the temporary instance and leaves the document as it was. All
        // parameter values were read before this point.
        if (transaction.HasStarted())
        {
            transaction.RollBack();
        }


        // Built-in parameters (negative ids) are dropped; the coordinate entries (ids -100, -200
        // and -300) are kept, as they are what the rows are placed by.
        var fsParametersWithoutBuiltIn = fsParameters.Where(x => x.IsStructuralFraming || !x.IsBuiltIn && x.Id.IntegerValue > 0).ToList();
        return fsParametersWithoutBuiltIn;
    }
}
