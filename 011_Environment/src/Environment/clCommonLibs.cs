/*
 * Loads a fixed set of support assemblies into the current Revit process, choosing the file list
 * by the Revit release number passed in as a string. LoadCommonDlls resolves one directory through
 * AssemblyPathResolver3.GetAssemblyDirectory and then loads files from it one after another.
 * Branches add, swap or skip files for releases up to 2023, exactly 2024, 2025 and later, and 2026
 * and later. File names come from StringDecoder.jb, keyed by integers. Any exception ends the
 * sequence and is shown in a message box, and the method returns null either way.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Clipboard = System.Windows.Clipboard;
using Keys = System.Windows.Forms.Keys;
using MessageBox = System.Windows.MessageBox;
using NumericUpDown = Autodesk.Revit.UI.NumericUpDown;
using TabControl = Autodesk.Revit.UI.TabControl;

namespace Environment
{
    public class clCommonLibs
    {
        //Загрузка актуальных версий библиотек инструментов
        public static object LoadCommonDlls(string version)
        {
            // Nothing but null is ever assigned here, so callers get null whether loading
            // succeeded or failed and cannot use the result to detect success.
            object returnValue = null;
            try
            {
                // Every file below is located in this directory. Most lines join the name by plain
                // concatenation, so the directory text and the name together must already contain
                // the path separator. Assembly.LoadFile also requires the joined result to be an
                // absolute path, or it throws.
                string fullNameDll = AssemblyPathResolver3.GetAssemblyDirectory(version);
                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198537));
                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198586));
                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198572));
                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198487));
                // Unlike its neighbours, this name is joined with Path.Combine, which inserts a
                // separator when fullNameDll lacks a trailing one.
                Assembly.LoadFile(Path.Combine(fullNameDll, StringDecoder.jb(1483198513)));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198939));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198968));

                // Convert.ToInt32 runs again at each branch. A version string that is not a whole
                // number throws FormatException here, after the files above are already loaded,
                // and control jumps to the catch.
                if (Convert.ToInt32(version) <= 2024)
                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198876));
                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198897));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198792));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198746));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198780));

                // For releases up to 2024, the file name is built around the release number,
                // inserted twice: "2023" gives first piece + "2023" + middle piece + "2023" + last
                // piece. Later releases load one fixed name.
                if (Convert.ToInt32(version) <= 2024)
                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198152) + version + StringDecoder.jb(1483198187) + version + StringDecoder.jb(1483198093));
                else
                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198136));
                if (Convert.ToInt32(version) <= 2024)
                {
                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198066));

                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197966));

                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198426));

                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198454));

                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198338));

                    // Searches from this assembly's own location, with one piece of text removed,
                    // via AssemblyPathResolver3.FindLatestFilePath. Every occurrence of the
                    // release number in the found path is then replaced with the same text that
                    // version is compared against further down.
                    Assembly.LoadFile(AssemblyPathResolver3.FindLatestFilePath(Assembly.GetExecutingAssembly().Location
                        .Replace(StringDecoder.jb(1483168793), string.Empty), StringDecoder.jb(1483168860), StringDecoder.jb(1483198302), StringDecoder.jb(1483198328))
                        .Replace(version, StringDecoder.jb(1483168860)));
                }
                else
                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198319));
                if (Convert.ToInt32(version) == 2024)
                {
                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483198267));

                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197658));

                    Assembly.LoadFrom(fullNameDll + StringDecoder.jb(1483197638));

                    Assembly.LoadFrom(fullNameDll + StringDecoder.jb(1483197676));
                }
                // LoadFrom, unlike LoadFile, uses the load-from context, so dependencies of these
                // assemblies can be resolved from the same folder.
                Assembly.LoadFrom(fullNameDll + StringDecoder.jb(1483197638));

                Assembly.LoadFrom(fullNameDll + StringDecoder.jb(1483197676));
                // Release 2025 and later load three files here; earlier releases load one
                // different file instead.
                if (Convert.ToInt32(version) >= 2025)
                {
                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197578));

                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197609));

                    Assembly.LoadFrom(fullNameDll + StringDecoder.jb(1483197525));
                }
                else
                    Assembly.LoadFrom(fullNameDll + StringDecoder.jb(1483197558));
                if (Convert.ToInt32(version) <= 2023)
                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197440));
                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197915));

                // Release 2024 loads nothing in this block. Earlier releases load a file whose
                // name carries the number, plus one more. Later releases load one fixed file.
                if (Convert.ToInt32(version) != 2024)
                    if (Convert.ToInt32(version) < 2024)
                    {
                        Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197936) + version + StringDecoder.jb(1483197850) + version + StringDecoder.jb(1483198093));

                        Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197830));
                    }
                    else
                        Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197762));
                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197709));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197736));

                Assembly.LoadFrom(fullNameDll + StringDecoder.jb(1483197141));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197181));
                // Keys 1483197011 and 1483197053 appear in both branches, so those two files are
                // loaded for every release. The remaining names differ between releases before
                // 2025 and those from 2025 on.
                if (Convert.ToInt32(version) < 2025)
                {
                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197083));

                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197059));

                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197099));

                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197011));

                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197053));

                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197031));

                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196930));

                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196960));
                }
                else
                {
                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197383));

                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197011));

                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197053));

                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197423));

                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197322));

                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197352));
                }
                if (Convert.ToInt32(version) < 2025)
                    Assembly.LoadFrom(fullNameDll + StringDecoder.jb(1483197261));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197281));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197198));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483197228));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196639));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196670));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196646));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196545));
                
                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196589));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196495));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196514));
                // CompareString with false compares in binary mode and returns 0 on a match. The
                // nested branch runs only when version differs from that text; a match loads a
                // fixed file.
                if (!Operators.CompareString(version, StringDecoder.jb(1483168860), false).Equals(0))
                {
                    // From 2026 on, a fixed name is loaded; for example, "2025" instead builds a
                    // name with "2025" inserted twice.
                    if (Convert.ToInt32(version) >= 2026)
                        Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196430));
                    else
                        Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196885) + version + StringDecoder.jb(1483196922) + version + StringDecoder.jb(1483198093));
                }
                else
                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196903));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196846));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196795));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196774));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196732));
                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196704));
                
                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196099));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196150));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196057));

                Assembly.LoadFrom(fullNameDll + StringDecoder.jb(1483196091));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196070));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483195981));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196008));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483195914));

                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483195955));


                Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196368));

                // This pair and the next both switch at 2025; before that, the release number is
                // embedded twice in each name.
                if (Convert.ToInt32(version) < 2025)
                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196354) + version + StringDecoder.jb(1483196311) + version + StringDecoder.jb(1483198093));
                else
                    Assembly.LoadFile(fullNameDll + StringDecoder.jb(1483196320));
                if (Convert.ToInt32(version) >= 2025)
                    Assembly.LoadFrom(fullNameDll + StringDecoder.jb(1483196163));
                else
                    Assembly.LoadFrom(fullNameDll + StringDecoder.jb(1483195615) + version + StringDecoder.jb(1483195587) + version + StringDecoder.jb(1483198093));
            }
            catch (Exception ex3)
            {
                // SetProjectError and ClearProjectError bracket the handler the way Visual Basic's
                // Err object expects.
                ProjectData.SetProjectError(ex3);
                Exception ex4 = ex3;
                // Only the message is shown. Assemblies loaded before the failing line stay
                // loaded, since the default load context cannot unload them, and those after it
                // are skipped.
                MessageBox.Show(ex4.Message);
                returnValue = null;
                ProjectData.ClearProjectError();
            }
            return returnValue;
        }
    }
}
