using System;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;

namespace HideButtons
{
  public class CustomActions
  {
      [CustomAction]
      public static ActionResult CustomAction1(Session session)
      {
          session.Log("Begin CustomAction1");
          try
          {
              string val = session["BtnLoginClick"];
              session.Log("log___ " + val);

              // Null and empty both count as unset and store "button"; any other value, even
              // whitespace, stores "Hide buttons".
              if (string.IsNullOrEmpty(val))
              {
                  save("button");
              }
              else
              {
                save("Hide buttons");
              }
          
          }
          catch (Exception ex)
          {
              session.Log("Error: " + ex.Message);
              return ActionResult.Failure;
          }
          session.Log("End CustomAction1");
          return ActionResult.Success;
      }
 

    public static void saveValueToReestr(string parName, string sFolderPath, String Value)
    {
          RegistryKey objCurent = Registry.CurrentUser; //Отвечает за текущего пользователя HKEY_CURRENT_USER
          // Opened writable so SetValue can store the value; the result is null when the key path
          // does not exist yet.
          RegistryKey reg = objCurent.OpenSubKey(sFolderPath, true); //Параметр прав доступа True - запись разрешена

          if (reg == null) //Если в реестре нету такой папки, то создаем последовательно все подпапки прописанные в переменной sFolderPath
          {
               // CreateSubKey builds every missing level of the path, so the key exists when
               // SetValue runs.
               reg = objCurent.CreateSubKey(sFolderPath);
          }
          
          reg.SetValue(parName, Value); // Вносим в реестр параметр и его значение
    }
    public static void save(string value)
    {
           saveValueToReestr("FamilyName","SOFTWARE\\Digital signature devices", value);
    }
  }
}
