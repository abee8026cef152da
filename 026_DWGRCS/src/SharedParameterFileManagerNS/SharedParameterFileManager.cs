using Autodesk.Revit.ApplicationServices;
using System.IO;

namespace DWGRCS.SharedParameterFileManagerNS
{
  /// <summary>
  /// Swaps Revit's shared parameter file for an empty temporary file and can switch back to the
  /// earlier one.
  /// </summary>
  public class SharedParameterFileManager : ISharedParameterFileLifecycle
  {
    Autodesk.Revit.ApplicationServices.Application currentApp;
    string oldSharedFile;
    public SharedParameterFileManager()
    {
      //nothing needed here
    }
    /// <summary>
    /// Must be called before CreateNew or RestoreOld, which both use the stored application.
    /// </summary>
    public void Init(Autodesk.Revit.ApplicationServices.Application app)
    {
      currentApp = app;
    }
    public void CreateNew()
    {
      try
      {
        //remember the current file so it can be restored later
        oldSharedFile = currentApp.SharedParametersFilename;
        //make a string to store the name of the file
        string sTmpPath = null;
        //where will the file be saved
        sTmpPath = Path.GetTempPath();
        //what is the name of the file
        string sharedParamterFileFolder = Path.Combine(sTmpPath, "SharedParameters");
        // The folder sits in the user's temp directory, so it may be missing on first use.
        if (!Directory.Exists(sharedParamterFileFolder))
        {
          Directory.CreateDirectory(sharedParamterFileFolder);
        }
        // The same file name is reused each time, so an existing file keeps whatever content it
        // already has.
        string paramFile = Path.Combine(sharedParamterFileFolder, "FakeSharedParameters.txt");
        //create the file
        if (!File.Exists(paramFile))
        {
          // Close releases the handle so Revit can open the file.
          File.Create(paramFile).Close();
        }

        //set the new file to current
        currentApp.SharedParametersFilename = paramFile;
      }
      catch
      {

      }
    }

    public void RestoreOld()
    {
      // When no file was set before, or CreateNew never ran, the current setting is left alone.
      if (string.IsNullOrWhiteSpace(oldSharedFile))
      {
        return;
      }
      currentApp.SharedParametersFilename = oldSharedFile;
    }
  }
}
