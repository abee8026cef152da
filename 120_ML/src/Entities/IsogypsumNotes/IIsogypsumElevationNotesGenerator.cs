using Autodesk.Revit.DB;
namespace ML.Entities.IsogypsumNotes;

/// <summary>
/// The caller supplies both the isogypsum and the placement point; nothing here derives the point
/// from the curve.
/// </summary>
public interface IIsogypsumElevationNotesGenerator
{
    /// <summary>
    ///     Создаёт <see cref="TextNote"/>, помещает их в таблицу и учитывает json истории на слежку за КИИ.
    /// </summary>
    /// <param name="isogypsum">Ссылка на изоотметку.</param>
    /// <param name="point">Точка, в которой создаётся элемент <see cref="TextNote"/>.</param>
    /// <param name="view">Вид, на котором используется метод.</param>
    TextNote CreateIsogypsumElevationNote(ModelCurve isogypsum, XYZ point, View view);
}
