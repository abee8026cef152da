// Stand-in for the host (Revit API): a system type of pipes or ducts, with its classification.
namespace Autodesk.Revit.DB
{
    public class MEPSystemType : ElementType
    {
        public MEPSystemClassification SystemClassification { get; set; } = MEPSystemClassification.UndefinedSystemClassification;
    }
}
