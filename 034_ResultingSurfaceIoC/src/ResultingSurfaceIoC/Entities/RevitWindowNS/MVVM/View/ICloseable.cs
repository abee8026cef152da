/*
 * Lets a view be closed through an interface with one method.
 */
namespace ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.View;

public interface ICloseable
{
  void Close();
}
