namespace ML.Entities.IsogypsumNotes
{
    using Autodesk.Revit.DB;

    /// <summary>
    /// Обертка над линией изогипсы <see cref="ModelCurve"/>.
    /// </summary>
    public class RevitModelCurve
    {
        private readonly ModelCurve _modelCurve;

        public RevitModelCurve(ModelCurve modelCurve)
        {
            _modelCurve = modelCurve;
        }

        public Curve GeometryCurve => _modelCurve.GeometryCurve;
    }
}
