/*
 * Revit external command that reads two lines by their line style, asks the spiral manager for a
 * transition between them, and draws the result as Generic Model direct shapes. Execute stores the
 * active document in _doc and then runs the spiral-only path; any exception from that path is
 * shown in a dialog. That path finds the lines styled AX-1 and AX-2 through GetLine, initialises
 * the XML coordinate transformer, requests the fillet, and writes every returned curve inside one
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.Entities.SpiralManagerNS;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.IoC;
using InsertCivilData.TransitionCreationFactoryNS;

namespace InsertCivilData.TestExternalCommandsNS
{
    /// <summary>
    /// In manual mode Revit opens no transaction for the command, so the code must open its own
    /// before it creates any element.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    public class TransactionWithoutArcTestExternalCommand : IExternalCommand
    {
        /// <summary>
        /// Active document, set by Init at the start of Execute and read by the line lookup and the
        /// drawing steps.
        /// </summary>
        private Document _doc;

        public TransactionWithoutArcTestExternalCommand()
        {
        }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Init runs before the try block, so an exception while it reads the active document
            // reaches Revit instead of the error dialog.
            Init(commandData);
            try
            {
               // Runs the transition made of two spirals with no arc between them.
               MainCommandSpiral();
            }
            catch (Exception ex)
            {
                // The exception's message becomes the dialog's main instruction, and its stack
                // trace becomes the content.
                TaskDialog mainDialog = new TaskDialog("Error");

                mainDialog.MainInstruction = ex.Message;
                mainDialog.MainContent = ex.StackTrace;
                mainDialog.Show();
            }

            // Succeeded is returned after an error as well, so the dialog is the only sign that
            // something failed.
            return Result.Succeeded;
        }

        private void MainCommandSpiralArc()
        {
            Line lineSecond = GetLine("AX-1");
            if (lineSecond == null)
            {
                return;
            }

            Line lineThird = GetLine("AX-2");
            if (lineThird == null)
            {
                return;
            }

            IoCContainer.ResolveMain<IXmlCoordinateTransformer>()
                .Init(_doc, CoordinateSystem.ProjectInternal, "SW", null);

           
            var lineIn = new JSONLine(lineSecond);
            var lineOut = new JSONLine(lineThird);
            TransitionCreationResult fillet =  IoCContainer.ResolveMain<ISpiralManager>().GetFillet(lineIn,
                lineOut, new TransitionCreationOptions( SpiralType.Clothoid,656.1679790026246, 492.1259842519685, 820.2099737532808)
                {
                    CreateSpiralIn = false
                });

            if (!fillet.IsSucceeded)
            {
                return;
            }
            using (var trans = new Transaction(_doc))
            {
                trans.Start("SW");
                foreach (JSONCurve curve in fillet.Curves)
                {
                    DirectShape directShape =
                        DirectShape.CreateElement(
                            _doc,
                            new ElementId(BuiltInCategory.OST_GenericModel));
                    directShape.SetShape(new List<GeometryObject> {curve.GetCurve() });
                }

                trans.Commit();
            }

        }

        /// <summary>
        /// Draws a transition of a spiral in and a spiral out, with no arc, between the lines
        /// styled AX-1 and AX-2; it returns without changing anything if either line is missing or
        /// the fillet fails.
        /// </summary>
        private void MainCommandSpiral()
        {
            // Both lines are required; a missing style, or a curve of that style that is not a
            // Line, ends the method before anything is created.
            Line lineSecond = GetLine("AX-1");
            if (lineSecond == null)
            {
                return;
            }

            Line lineThird = GetLine("AX-2");
            if (lineThird == null)
            {
                return;
            }

            // The transformer resolved from the container is set to project-internal coordinates
            // before the fillet is requested.
            IoCContainer.ResolveMain<IXmlCoordinateTransformer>()
                .Init(_doc, CoordinateSystem.ProjectInternal, "Straight", null);

            var lineIn = new JSONLine(lineSecond);
            var lineOut = new JSONLine(lineThird);
            
            // The in and out spiral lengths are equal; CreateArc set to false leaves only the
            // spiral in and the spiral out requested, because both spiral flags default to true.
            TransitionCreationResult fillet = IoCContainer.ResolveMain<ISpiralManager>().GetFillet(lineIn,
                lineOut, new TransitionCreationOptions(SpiralType.Clothoid, 656.1679790026246, 656.1679790026246,
                        820.2099737532808)
                {
                    CreateArc = false
                });

            // On failure no transaction is started and nothing is written.
            if (!fillet.IsSucceeded)
            {
                return;
            }
            // Creating a DirectShape needs an open transaction; all curves go into this one, so
            // they are undone together.
            using (var trans = new Transaction(_doc))
            {
                trans.Start("SW");
                foreach (JSONCurve curve in fillet.Curves)
                {
                    // Each curve gets its own Generic Model direct shape that holds only that
                    // curve.
                    DirectShape directShape =
                        DirectShape.CreateElement(
                            _doc,
                            new ElementId(BuiltInCategory.OST_GenericModel));
                    directShape.SetShape(new List<GeometryObject> {curve.GetCurve() });
                }

                trans.Commit();
            }
        }

        private void MainCommand()
        {
            Line lineSecond = GetLine("AX-1");
            if (lineSecond == null)
            {
                return;
            }

            Line lineThird = GetLine("AX-2");
            if (lineThird == null)
            {
                return;
            }

            IoCContainer.ResolveMain<IXmlCoordinateTransformer>()
                .Init(_doc, CoordinateSystem.ProjectInternal, "SW", null);

            using (var trans = new Transaction(_doc))
            {
                trans.Start("SW");

                trans.Commit();
            }
        }

        private bool IsValidCurve(Curve curve)
        {
            foreach (XYZ pt in curve.Tessellate())
            {
                IntersectionResult res = curve.Project(pt);
                double param = res.Parameter;
                XYZ tangent = curve.ComputeDerivatives(param, false).BasisX.Normalize();
                if (XYZ.BasisX.CrossProduct(tangent).Z < -0.00001)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the geometry of the first curve element whose line style name matches exactly,
        /// or null when nothing matches or the matching curve is not a Line.
        /// </summary>
        private Line GetLine(string subCategoryName)
        {
            // OfClass(CurveElement) returns model and detail curves alike; when several share the
            // style, collector order decides which one is used, and the case-sensitive Equals
            // means "ax-1" does not match "AX-1".
            var firstCurveElement2 =
                new FilteredElementCollector(_doc).OfClass(typeof(CurveElement)).OfType<CurveElement>()
                    .FirstOrDefault(x => x.LineStyle.Name.Equals(subCategoryName));

            if (firstCurveElement2 == null)
            {
                return null;
            }

            return firstCurveElement2.GeometryCurve as Line;
        }

        /// <summary>
        /// Caches the document of the active UI document for the other methods.
        /// </summary>
        private void Init(ExternalCommandData commandData)
        {
            _doc = commandData.Application.ActiveUIDocument.Document;
        }
    }
}
