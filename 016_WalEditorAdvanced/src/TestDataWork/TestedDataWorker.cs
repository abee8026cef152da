/*
 * Writes a text file laid out like an MSTest test class, holding wall ids and point lists. Each
 * entry point returns at once unless Register.NeedCreateUnitTest() is true. It then gets a folder
 * and a timestamped file name from DirectoryWork, writes the header from
 * WriteCustomServicesAndOptions, writes its own '#'-delimited data sections and assert lines, and
 * ends with WriteCustomServicesAndOptionsForTest. The header opens three braces and the footer
 * closes them, so the two calls must stay paired.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;

namespace WalEditorAdvanced.TestDataWork
{
    public static class TestedDataWorker
    {
        /// <summary>
        /// lw needs at least one wall, because lw[0].Document is read. f is written as StartPoint,
        /// s as CneterLine, Lines as Result6 and Rines as ModResult, and the write order differs
        /// from the build order.
        /// </summary>
        internal static void GenerateTestSideLinesPoints(List<Wall> lw, List<XYZ> f, List<XYZ> s, List<XYZ> Lines, List<XYZ> Rines,  string path = "")
        {
            if (!WalEditorAdvancedServices.Register.NeedCreateUnitTest()) return;

            path = DirectoryWork(path, out string tsPath, out string tsName);
            // Each section is '#', a tag, the formatted data and a trailing '#'. Only this one has
            // no newline before the closing '#'.
            string sLinesOfDoc = "#LinesOfDoc5" + lw.ToPathsString() +  "#";
            string sRessult = "#Result6" + Lines.ToPointsString() + System.Environment.NewLine + "#";
            string sModResult = "#ModResult" + Rines.ToPointsString() + System.Environment.NewLine + "#";
            string sCenterLine = "#CneterLine" + s.ToPointsString() + System.Environment.NewLine + "#";
            string sStartPoint = "#StartPoint" + f.ToPointsString() + System.Environment.NewLine + "#";
            using (StreamWriter sw = new StreamWriter(tsPath))
            {
                WriteCustomServicesAndOptions(lw, tsName, sw);

                sw.WriteLine("///Arrange");
                sw.WriteLine("            //the only Document " + lw[0].Document.PathName + " must be open in REVIT");
                sw.WriteLine("            //the results save in AppData");
                sw.WriteLine("///Act");
                sw.WriteLine(sLinesOfDoc + System.Environment.NewLine);
                sw.WriteLine(sStartPoint + System.Environment.NewLine);
                sw.WriteLine(sCenterLine + System.Environment.NewLine);
                sw.WriteLine(sRessult + System.Environment.NewLine);
                sw.WriteLine(sModResult + System.Environment.NewLine);
                sw.WriteLine("///Asserts");
                sw.WriteLine("Assert.IsTrue(clps.Success);");
                sw.WriteLine("Assert.IsTrue(clps.StartPointEqualsResultedStartPoint);" + System.Environment.NewLine);
                sw.WriteLine("Assert.IsTrue(clps.CenterLinePointIsOnTheResultRange);" + System.Environment.NewLine);
                sw.WriteLine("Assert.IsTrue(clps.ResultHasZeroLenght);" + System.Environment.NewLine);
                sw.WriteLine("Assert.IsTrue(clps.DirectionVectorCoincidesWithResultDirection);");
                sw.WriteLine("Assert.IsTrue(res);");

                // Closes the method, class and namespace opened by the header.
                sw.WriteCustomServicesAndOptionsForTest();
            }
        }
        /// <summary>
        /// Same layout with fewer sections: f is written as StartPoint and s as Result5. lw must
        /// not be empty.
        /// </summary>
        internal static void GenerateTestCenterLinePoints(List<Wall> lw, List<XYZ> f, List<XYZ> s, string path = "")
        {
            if (!WalEditorAdvancedServices.Register.NeedCreateUnitTest()) return;

            path = DirectoryWork(path, out string tsPath, out string tsName);
            string sLinesOfDoc = "#LinesOfDoc5" + lw.ToPathsString() + "#";
            string sRessult = "#Result5" + s.ToPointsString() + System.Environment.NewLine + "#";            
            string sStartPoint = "#StartPoint" + f.ToPointsString() + System.Environment.NewLine + "#";
            using (StreamWriter sw = new StreamWriter(tsPath))
            {
                WriteCustomServicesAndOptions(lw, tsName, sw);

                sw.WriteLine("///Arrange");
                sw.WriteLine("///Act");
                sw.WriteLine(sLinesOfDoc );
                sw.WriteLine(sRessult);
                sw.WriteLine(sStartPoint + System.Environment.NewLine);
                sw.WriteLine("///Asserts");
                sw.WriteLine("Assert.IsTrue(clps.Success);" + System.Environment.NewLine);
                sw.WriteLine("Assert.IsTrue(clps.DirectionVectorCoincidesWithResultDirection);");
                sw.WriteLine("Assert.IsTrue(res);");

                sw.WriteCustomServicesAndOptionsForTest();
            }
        }
        /// <summary>
        /// returns the folder for the test data,
        /// the path and the name of the test file
        /// </summary>
        private static string DirectoryWork(string path, out string tsPath, out string tsName)
        {
            // An empty path selects LocalDirectory, which creates an AppData subfolder if it is
            // missing. Any other path is used as given.
            path = path == string.Empty ? LocalDirectory() : path;
            // The dots become underscores, giving names like
            // Point_Received_at_d_M_yyyy_HH-mm-ss.txt. Day and month have no leading zero, and
            // names differ only down to the second.
            string tsFileName = "Point_Received_at_" + DateTime.Now.ToString("d.M.yyyy_HH-mm-ss").Replace('.', '_').Trim() + ".txt";

            tsPath = Path.Combine(path, tsFileName);
            tsName  = Path.GetFileNameWithoutExtension(tsPath);
            return path;
        }
        /// <summary>
        /// Writes three closing braces, one each for the method, class and namespace blocks opened
        /// in WriteCustomServicesAndOptions.
        /// </summary>
        private static void WriteCustomServicesAndOptionsForTest(this System.IO.StreamWriter sw)
        {
            sw.WriteLine("        }");
            sw.WriteLine("        }");
            sw.WriteLine("}");
        }
        private static void WriteCustomServicesAndOptions(List<Wall> es, string name, System.IO.StreamWriter sw)
        {
            // Writes the usings, the namespace, [TestClass] UnitTest0 and [TestMethod] TestMethod,
            // and leaves all three blocks open for the caller's lines.
            sw.WriteLine("using Autodesk.Revit.DB;\nusing Microsoft.VisualStudio.TestTools.UnitTesting;\nusing System;\nusing WalEditorAdvanced.Environment.Right.ElementDataLord;\nusing WalEditorAdvanced.Types;");
            sw.WriteLine("using WalEditorAdvanced.Test;");
            sw.WriteLine("namespace WallTest");
            sw.WriteLine("{\n");
            sw.WriteLine("    [TestClass]\n    public class UnitTest0\n    {");
            sw.WriteLine("        [TestMethod]\n        public void TestMethod()\n        {" + System.Environment.NewLine);
            sw.WriteLine("            //the only Document " + es[0].Document.PathName);
            sw.WriteLine("            //here is the ids of the elements:");
            sw.WriteLine("            //IDs");
            // This is the format overload, so {0} is replaced by the test file name.
            sw.WriteLine("            //{0}", name);
            sw.WriteLine("            //IDs");
            sw.WriteLine("            //here must be services data, must be collected auto");
            sw.WriteLine("            var options = TestSettings.Settings;");
            sw.WriteLine("            //Comming soon" + System.Environment.NewLine);
            sw.WriteLine("            var testm = TestingMethods.GetNew();");
            sw.WriteLine("            testm.Method(options);");
            sw.WriteLine("            //Comming soon" + System.Environment.NewLine);
            sw.WriteLine("            //here the test result");
            sw.WriteLine("            var res = testm.Result.IsAllChecked;");
            sw.WriteLine("            //here is the checks for the options and SOPs");
        }
        private static string LocalDirectory()
        {
            string path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                    "TestDataInternal");
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            return path;
        }
        private static string ToPathsString(this List<Wall> list)
        {
            string result = string.Empty;
            foreach (var item in list)
            {
                // Each wall adds '|', a newline, its id and '}', and then the first '|' is
                // dropped. Ids 10 and 20 give a newline, "10}|", a newline, "20}". An empty list
                // stays empty.
                result = result + "|"+System.Environment.NewLine +"" + item.Id.ToString() + "}";
            }
            if (result != string.Empty) result = result.Remove(0, 1);

            return result;
        }

        private static string ToPointsString(this List<XYZ> list)
        {
            string result = string.Empty;
            foreach (var item in list)
            {
                // Each point adds '|', a newline, '{', its own text with every parenthesis
                // removed, and ')'. The first '|' is then dropped, so a point whose text is (1, 2,
                // 3) becomes {1, 2, 3).
                result = result + "|" + System.Environment.NewLine+ "{"  + item.ToString().Replace(@"(", string.Empty).Replace(@")", string.Empty) + @")";
            }
            if (result != string.Empty) result = result.Remove(0, 1);

            return result;
        }
    }

}
