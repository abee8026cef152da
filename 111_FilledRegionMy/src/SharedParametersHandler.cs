using System;
using System.IO;
using Autodesk.Revit.ApplicationServices;

/// <summary>
/// Points Revit at an empty shared-parameter file at startup and can put the user's own path back.
/// </summary>
internal sealed class SharedParametersHandler : IStartupHandler
{
    private Application _application;
    private string _oldSharedParameterPath;

    public void OnStartup(ControlledApplication controlledApp)
    {
	    
    }

    public void OnStartup(Application rvtApp)
    {
	    _application = rvtApp;
	    
	    try
	    {
		    // The previous path is kept so the parameterless startup method can restore it.
		    _oldSharedParameterPath = rvtApp.SharedParametersFilename;
		    rvtApp.SharedParametersFilename = GetEmptySharedParameterPath();
	    }
	    catch
	    {
		    // ignored
	    }
    }
    
    /// <summary>
    /// Получение пути до пустого файла общих параметров
    /// </summary>
    /// <returns>Полный путь</returns>
    private string GetEmptySharedParameterPath()
    {
        //Get the temp folder of the current user
        string curUserFolder = Path.GetTempPath();

        //Create the shared parameter file path
        String sharedParameterPath = Path.Combine(curUserFolder, "FilledRegion_by_Toposolid_Thickness");
        
        //If the path doesn't exist, create a directory
        if(!Directory.Exists(sharedParameterPath))
        {
            // The folder lives under the user's temp path and is reused across sessions.
            Directory.CreateDirectory(sharedParameterPath);
        }

        //Create the shared parameter file full path
        string sharedParameterFilePath = Path.Combine(sharedParameterPath, "txt.txt");

        // An existing file is kept as is; a new one is created empty and closed at once so the
        // handle is not held.
        if(!File.Exists(sharedParameterFilePath))
        {
            var fileStream = File.Create(sharedParameterFilePath);
            fileStream.Close();
        }
        string sharedParameterFile = sharedParameterFilePath;

        //return the path
        return sharedParameterFile;
    }

    public void OnStartup()
    {
	    var pathNullOrWhiteSpace = string.IsNullOrWhiteSpace(_oldSharedParameterPath);
	    // Nothing is restored when no earlier path was saved or startup failed before saving it.
	    if(pathNullOrWhiteSpace) return;
	    
	    try
	    {
		    _application.SharedParametersFilename = _oldSharedParameterPath;
	    }
	    catch
	    {
		    // ignore
	    }
    }
}
