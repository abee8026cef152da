#region Namespaces
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
#endregion


internal sealed class JournalCommentCounter : IAppLifecycle {
  private int count;
  private UIApplication application;
  public JournalCommentCounter() { }

  public void OnStart( UIApplication application ) {
    this.application = application;
    this.count = 0;
  }

  /// <summary>
  /// Each stop adds one; OnStart resets the count to zero.
  /// </summary>
  public void OnStop() { this.count++; }

  /// <summary>
  /// Writes the current count to the journal on every idle call, so OnStart must have run first or
  /// application is null.
  /// </summary>
  public void OnIdle() {
    this.application.Application.WriteJournalComment(
        string.Format( StringResolver.Lookup2( -1193607874 ), StringResolver.Lookup2( -1193607924 ),
                       this.count ),
        true );
  }
}
