/*
 * Lets view models close and position a window without knowing its concrete type.
 */
namespace MatchSlope.MVVM.View
{
  public interface ICloseable
  {
    void Close();

    double Left { get; set; }

    double Top { get; set; }
  }
}
