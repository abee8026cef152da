/*
 * Lets the user pick linked elements one after another until they cancel. Each pick is saved as
 * the current link. When the pick is a point cloud instance with scans and a supported engine, its
 * rotation angles come from the instance transform and its origin is read from the point cloud
 * file through the ReCap API, then stored in ApplicationSettings.EnvPointCloud; otherwise the
 * point cloud pick settings are reset. AcquireCoordinates runs Document.AcquireCoordinates inside
 * a transaction for a link instance and returns an empty string on success or a message on
 * failure.
 */
using Autodesk.RealityComputing.Managed;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using SetProjectBasePoint.Handlers;
using SetProjectBasePoint.MultiLang;
using SetProjectBasePoint.SelectionFilters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SetProjectBasePoint.ProjectBasePoint
{
    public static class AcquireBL
    {
        public static void AcquireCoordsMode(UIApplication activeUIApp)
        {
            Element element = null;
            var uiDoc = activeUIApp.ActiveUIDocument;
            var doc = activeUIApp.ActiveUIDocument.Document;

            ExternalLinkSelector selectionFilter = new ExternalLinkSelector();

            // Only the two cancel branches leave this loop; any other exception is swallowed and a
            // new pick starts.
            while (true)
            {
                try
                {
                    element = doc.GetElement(uiDoc.Selection.PickObject(ObjectType.Element, selectionFilter, MultiLangController.GetStringValueByVariableName("SELECT_POINT_CLOUD")));
                    var typeElement = doc.GetElement(element.GetTypeId());

                    // Set before the point cloud checks, so a link that is not a point cloud still
                    // becomes the current link.
                    ApplicationSettings.LinkId = element.Id;
                    ApplicationSettings.LinkName = typeElement.Name;
                    var pointCloudType = typeElement as PointCloudType;
                    bool pointCloudSet = false;

                    // Needs a PointCloudType, a PointCloudInstance and at least one scan; the
                    // later scans.First() relies on the Any() check.
                    if (pointCloudType != null && element is PointCloudInstance pci && pci.GetScans() is IList<string> scans && scans.Any())
                    {
                        PointCloudEntity cs = new PointCloudEntity();
                        bool isAutodesk = false;
                        // The engine identifier decides how the file is opened; any engine other
                        // than the two handled here leaves flag false, so the settings are reset.
                        if (typeElement is PointCloudType type && type.EngineIdentifier == "Autodesk.PointCloud.Engine")
                        {
                            isAutodesk = true;
                        }

                        Transform transform = pci.GetTotalTransform();
                        var xvector = transform.BasisX;
                        var yvector = transform.BasisY;

                        // Z rotation is the heading of the transformed X axis in plan, e.g. BasisX
                        // (0, 1, 0) gives Atan2(1, 0) = π/2, which is 90 degrees.
                        cs.RotationAngleZRadians = Math.Atan2(xvector.Y, xvector.X);
                        cs.RotationAngleZDegree = Math.Round(MainBL.ConvertRadiansToDegrees(cs.RotationAngleZRadians), 15);

                        string scansDir = activeUIApp.Application.PointCloudsRootPath;
                        bool flag = false;
                        // The type's path is combined with PointCloudsRootPath; Path.Combine
                        // returns the second path alone when it is rooted, and GetFullPath
                        // normalizes the result.
                        string pointCloudPath = Path.Combine(scansDir, ModelPathUtils.ConvertModelPathToUserVisiblePath(pointCloudType.GetPath()));
                        string pointCloudPathFull = Path.GetFullPath(pointCloudPath);
                        // The Revit-model origin of the first scan is kept apart from the file
                        // origin read below.
                        cs.PointCloudOriginInRevitModelCoordinates = pci.GetScanOrigin(scans.First());
                        RCVector3d rCVector3d = new RCVector3d();

                        if (isAutodesk)
                        {
                            RCScan temp = new RCScan();
                            // For the Autodesk engine the file is opened as a single scan.
                            temp.LoadFile(pointCloudPathFull, RCFileAccess.Read);
                            rCVector3d = temp.GetOrigin();
                            flag = true;
                        }
                        else
                        {
                            if (typeElement is PointCloudType type1 && type1.EngineIdentifier == "Autodesk.PointCloud.Engine.Leica")
                            {

                                // For the Leica engine the file is opened as a project and the
                                // origin comes from the scan at index 0, only when the project
                                // holds scans.
                                var currentProject = new RCProject();
                                currentProject.LoadFromFile(pointCloudPathFull, RCFileAccess.Read, RCProjectUserEdits.Read);
                                if (currentProject != null && currentProject.GetNumberOfScans() > 0)
                                {
                                    var firstScan = currentProject.GetScanAt(0);
                                    rCVector3d = firstScan.GetOrigin();
                                    flag = true;
                                }
                            }

                        }
                        // flag is true only when an origin was read from the file.
                        if (flag)
                        {
                            var yVector = transform.BasisZ;
                            cs.RotationAngleXRadians = Math.Atan2(yvector.Z, yVector.Z);
                            cs.RotationAngleXDegree = Math.Round(MainBL.ConvertRadiansToDegrees(cs.RotationAngleXRadians), 15);
                            cs.RotationAngleYRadians = Math.Atan2(-xvector.Z, Math.Sqrt(yvector.Z * yvector.Z + yVector.Z * yVector.Z));
                            cs.RotationAngleYDegree = Math.Round(MainBL.ConvertRadiansToDegrees(cs.RotationAngleYRadians), 15);
                            XYZ xyz = new XYZ(rCVector3d.x, rCVector3d.y, rCVector3d.z);
                            var scalingFactor = pointCloudType.Scale;
                            // The file origin is multiplied by the type's Scale, e.g. origin (10,
                            // 20, 0) with scale 2 gives (20, 40, 0).
                            cs.PointCloudOrigin = (xyz * scalingFactor);
                            // EnvPointCloud is replaced only here, after an origin was read.
                            ApplicationSettings.EnvPointCloud = cs;
                            pointCloudSet = true;
                        }
                    }
                    if (!pointCloudSet)
                        ApplicationSettings.ResetPickPointCloudSettings();
                    // Runs after every pick that did not throw, whether or not it was a point
                    // cloud.
                    Modes.UserForm.SetCurrentLink();
                    Modes.UserForm.btnOK.IsEnabled = true;
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // The Revit cancel exception (for example on Esc) ends picking.
                    return;
                }
                catch (Exception e)
                {
                    // A cancel reported with this exact message text also ends the loop.
                    if (e.Message == "Отменено пользователем")
                    {
                        return;
                    }
                }

            }
        }
        /// <summary>
        /// Returns an empty string on success or for an invalid id, and otherwise a message for the
        /// caller to show.
        /// </summary>
        public static string AcquireCoordinates(Document document, ElementId linkIstanceId)
        {
            string result = String.Empty;

            // With an invalid id no transaction is started and the empty result is returned.
            bool isValid = linkIstanceId != ElementId.InvalidElementId;
            // Check whether link instance id is valid
            if (isValid)
            {
                using (var t = new Transaction(document))
                {
                    t.Start("Дождитесь завершения обработки координат...");
                    try
                    {
                        // The transaction is committed only when this call does not throw.
                        document.AcquireCoordinates(linkIstanceId);
                        t.Commit();
                    }
                    catch (Exception ex)
                    {
                        // This branch matches the exact exception text. It sets a fixed geo
                        // coordinate system, calls AcquireCoordinates again and then commits the
                        // transaction.
                        if (ex.Message == "Could not add tangible range repository data store to element collection.")
                        {
                            document.SiteLocation.SetGeoCoordinateSystem("ESRI:102484");
                            // If this retry throws, the exception leaves the catch block and
                            // reaches the caller.
                            document.AcquireCoordinates(linkIstanceId);
                            t.Commit();
                        }
                        else if (ex.Message == "Задействованная служба геоданных не была получена.")
                        {
                            // A fixed localized hint is returned for this message text, and the
                            // transaction is rolled back.
                            result = "В настройках необходимо проверить доступность сетевой геометрии или доступ к сети Интернет";
                            t.RollBack();
                        }
                        else
                        {
                            // For any other error the raw message is returned and the transaction
                            // is rolled back.
                            result = ex.Message;
                            t.RollBack();
                        }
                    }
                }
            }

            return result;
        }
    }
}
