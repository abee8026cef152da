namespace FenriTro.Refactoring.UIRevit
{
    public static class ZoomToFit { }
}
