/*
 * Says which slab face's shape is copied onto which face; each value becomes a combo box entry.
 */
namespace MatchSlope.Common
{
  public enum ShapeCopyType
  {
    TopToBase = 0,
    BaseToTop = 1,
    TopToTop = 2,
    BaseToBase = 3
  }
}
