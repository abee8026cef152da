/*
 * Holds a material's name and id plus one flag as plain read-write properties that do no checking,
 * so null name or id values are stored as given.
 */
namespace CurbRampCreator.CurbRampCreatorView.ViewEntities
{
  public class EnvFaceMaterial
  {
    private string name;

    private string id;

    /// <summary>
    /// Starts false, so the flag stays cleared until a caller sets ByElements.
    /// </summary>
    private bool byElements = false;

    public EnvFaceMaterial()
      : base()
    {
    }

    public string Name
    {
      get
      {
        return this.name;
      }
      set
      {
        this.name = value;
      }
    }

    public string Id
    {
      get
      {
        return this.id;
      }
      set
      {
        this.id = value;
      }
    }

    public bool ByElements
    {
      get
      {
        return this.byElements;
      }
      set
      {
        this.byElements = value;
      }
    }
  }
}
