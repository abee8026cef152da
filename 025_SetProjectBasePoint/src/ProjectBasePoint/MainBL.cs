/*
 * Reads and changes the geolocation state of a Revit document: the geo coordinate system on the
 * active site location, latitude and longitude, the survey point and project base point, and level
 * elevations. The point readers each take the first element of the survey-point or
 * project-base-point category and swallow any exception, so they return null or a default value,
 * and callers must check for that. Each writer wraps its edit in its own Transaction. The
 * survey-point moves run three transactions inside a TransactionGroup that is assimilated into a
 * single undo step. The remaining static helpers convert angles, length units and rounding, and
 * share no state beyond the document passed in and the transaction names read from MainBLContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Autodesk.Revit.DB;
using System.Globalization;
using clLengthUnit = ValidatorForBigValues.Modules.clLengthUnit;
using SetProjectBasePoint.SelectionFilters;

namespace SetProjectBasePoint.ProjectBasePoint
{
    /// <summary>
    /// Stateless helper class: every member is static and works only on the Document or values
    /// passed to it, so calls can be made in any order.
    /// </summary>
    public static class MainBL
    {
        #region General
        /// <summary>
        /// Parses the XML in GeoCoordinateSystemDefinition and stops at the first SiteLocation node
        /// whose projectionCode is "UNKNOWN" and whose fileName is non-empty. If that fileName
        /// equals code, it returns SystemDoesntFound. Otherwise it returns CurrentSystemFound with
        /// currentCS.name set to the fileName, and then fills currentCS.descr from the name
        /// attribute of an ogr:PROJCS child of the first GeographicCoordinateSystem element.
        /// Example: code "A" and fileName "B" give CurrentSystemFound and ("B", PROJCS name).
        /// </summary>
        public static byte GetActiveSiteLocation(Document document, string code, out (string name, string descr) currentCS)
        {
            // The enum values are cast to byte constants so they can be compared with result and
            // returned as the method's byte type.
            const byte siteLocationNotFound = (byte)KResultOfReadingProject.SiteLocationNotFound;
            const byte currentSystemFound = (byte)KResultOfReadingProject.CurrentSystemFound;
            const byte systemDoesntFound = (byte)KResultOfReadingProject.SystemDoesntFound;

            // Stays SiteLocationNotFound if no node qualifies or if loading the XML throws, for
            // example on an empty definition.
            byte result = siteLocationNotFound;
            // An out parameter must be assigned on every path, including the swallowed-exception
            // path, so both parts start empty.
            currentCS = (name: string.Empty, descr: string.Empty);

            try
            {
                SiteLocation loc = document.ActiveProjectLocation.GetSiteLocation();
                string xmlstring = loc.GeoCoordinateSystemDefinition;
                XmlDocument projectGeoCoordinateSystem = new XmlDocument();
                projectGeoCoordinateSystem.LoadXml(xmlstring);

                var siteLocationNode = projectGeoCoordinateSystem.GetElementsByTagName("SiteLocation");
                foreach (XmlNode node in siteLocationNode)
                {
                    var attribute = node.Attributes["projectionCode"];
                    bool projectionCodeExists = attribute != null;

                    if (projectionCodeExists)
                    {
                        string projectionCode = attribute.Value;

                        // Nodes with any other projection code, or with no projectionCode
                        // attribute, leave result untouched and the loop moves on.
                        if (projectionCode == "UNKNOWN")
                        {
                            var fileNameAttr = node.Attributes["fileName"];
                            bool fileNameExists = fileNameAttr != null;

                            if (fileNameExists)
                            {
                                string cs = fileNameAttr.Value;
                                // An empty fileName does not stop the loop, so a later
                                // SiteLocation node can still decide the result.
                                if (string.Empty != cs)
                                {
                                    if (cs == code)
                                    {
                                        result = systemDoesntFound;
                                    }
                                    else
                                    {
                                        result = currentSystemFound;
                                        currentCS = (name: cs, descr: string.Empty);
                                    }
                                    // Only the first node with a non-empty fileName counts; any
                                    // later SiteLocation nodes are ignored.
                                    break;
                                }
                            }
                        }
                    }
                }
                // The description is looked up only when a system different from code was found;
                // the SystemDoesntFound case keeps an empty currentCS.
                if (result == currentSystemFound)
                {
                    var geographicCoordinateSystemNodes = projectGeoCoordinateSystem.GetElementsByTagName("GeographicCoordinateSystem");
                    bool hasMoreNodes = geographicCoordinateSystemNodes.Count > 0;
                    if (hasMoreNodes)
                    {
                        // Walks the direct children of the first GeographicCoordinateSystem
                        // element only; any further such elements are not read.
                        foreach (XmlNode xMLNodeList in geographicCoordinateSystemNodes[0])
                        {
                            bool haveCadastre = xMLNodeList.Name == "ogr:PROJCS";
                            if (haveCadastre)
                            {
                                var acadName = xMLNodeList.Attributes["name"];
                                bool name = acadName != null;

                                if (name)
                                {
                                    string acadCS = acadName.Value;
                                    // Keeps the name found above and replaces only the
                                    // description; if several ogr:PROJCS children have a name, the
                                    // last one read wins.
                                    currentCS = (currentCS.name, descr: acadCS);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception) { }      //    Catch

            // An exception thrown in the description stage still returns CurrentSystemFound, with
            // descr possibly left empty.
            return result;
        }

        /// <summary>
        /// Position of the survey point taken from the Min corner of its bounding box in the active
        /// view, or of its model box when it is hidden there. Returns null when there is no such
        /// element (First throws).
        /// </summary>
        public static BasePointLocation GetSurveyPhysicalFromProject(Document doc)
        {
            BasePointLocation surveyPhysical = null;

            try
            {
                // OST_SharedBasePoint is the survey point category; the project base point readers
                // below use OST_ProjectBasePoint instead.
                ElementCategoryFilter velutForESTest = new ElementCategoryFilter(BuiltInCategory.OST_SharedBasePoint);

                // Собираем элементы
                FilteredElementCollector colletor = new FilteredElementCollector(doc);
                IList<Element> isCollected = colletor.WherePasses(velutForESTest).ToElements();
                // First throws when the category yields no element; the catch below turns this
                // into a null return.
                Element element = isCollected.First<Element>();

                // Получаем положение Base Point
                XYZ basePos = (element.get_BoundingBox(doc.ActiveView) ?? element.get_BoundingBox(null)).Min;

                // Записываем физические координаты в переменную
                surveyPhysical = new BasePointLocation { EastWest = basePos.X, NorthSouth = basePos.Y, Elevation = basePos.Z };
            }
            catch (Exception) { }      //    Catch
            return surveyPhysical;
        }

        /// <summary>
        /// Вычисляет и возвращает геоцентрические координаты точки съемки относительно начала координат 
        ///   проекта (survNS, survEW, survElev). 
        /// Точка считывается из экземпляра Revit-документа.
        /// </summary>
        /// <param name="doc">Экземпляр текущего документа Revit.</param>
        /// <returns>Структура геоцентрических координат точки съемки.</returns>
        public static BasePointLocation GetSurveySharedCoords(Document doc)
        {
            BasePointLocation surveyShared = null;

            try
            {
                ElementCategoryFilter velutForESTest = new ElementCategoryFilter(BuiltInCategory.OST_SharedBasePoint);
                // Формируем коллекцию элементов
                FilteredElementCollector colletor = new FilteredElementCollector(doc);
                IList<Element> isCollected = colletor.WherePasses(velutForESTest).ToElements();
                Element curElem = isCollected.First<Element>();
                // The east/west, north/south and elevation parameters are read with AsDouble, so
                // the values are in Revit internal length units and not in the display units.
                Parameter eW = curElem.get_Parameter(BuiltInParameter.BASEPOINT_EASTWEST_PARAM);

                double surveyEastWest = eW.AsDouble();

                Parameter nS = curElem.get_Parameter(BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM);
                double surveyNorthSouth = nS.AsDouble();
                Parameter el = curElem.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM);
                double surveyElev = el.AsDouble();

                clOldConnector cl = new clOldConnector(doc);

                // Пишем значения в структуру
                surveyShared = new BasePointLocation { EastWest = surveyEastWest, NorthSouth = surveyNorthSouth, Elevation = surveyElev };
            }
            catch (Exception) { }      //    Catch

            return surveyShared;
        }

        /// <summary>
        /// Возвращает физические координаты точки съемки относительно системы координат Revit. 
        /// Точка физически смещается по координатам внутренней системы, когда вычисляется смещение ТТ относительно 
        /// базовой точки проекта.
        /// </summary>
        /// <param name="firstSurveyPhysicalPosition"></param>
        /// <param name="survPntPhysicalBeforeSetProject"></param>
        /// <returns>Произведенные смещения в координатах EW, NS и H.</returns>
        public static XYZ CalculateDifferenceBetweenSurveys(BasePointLocation firstSurveyPhysicalPosition, BasePointLocation survPntPhysicalBeforeSetProject)
        {
            // Subtracts component-wise, first from current. Example: first (10, 5, 0) and current
            // (12, 5, 1) give (2, 0, 1). A null argument throws here, because this method has no
            // catch.
            XYZ difSurveyPhysicalPosition = XYZ.Zero;

            // Записываем первоначальные физические координаты
            XYZ firstSurveyPhysical = new XYZ(firstSurveyPhysicalPosition.EastWest, firstSurveyPhysicalPosition.NorthSouth, firstSurveyPhysicalPosition.Elevation);

            // Записываем текущие физические координаты
            XYZ curSurveyPhysical = new XYZ(survPntPhysicalBeforeSetProject.EastWest, survPntPhysicalBeforeSetProject.NorthSouth, survPntPhysicalBeforeSetProject.Elevation);

            // Генеруем разницу
            difSurveyPhysicalPosition = curSurveyPhysical - firstSurveyPhysical;
            return difSurveyPhysicalPosition;
        }

        /// <summary>
        /// Возвращает физические координаты базовой точки проекта относительно системы координат Revit. 
        /// Точка То считывается с экземпляра Revit-документа и после первого изменения систем координат 
        /// всегда по умолчанию принимает координаты (0,0,0).
        /// </summary>
        /// <param name="doc">Экземпляр текущего документа Revit.</param>
        /// <returns>Структура BasePointLocation : Физические координаты базовой точки проекта.</returns>
        public static BasePointLocation GetPBPPhysicalCoords(Document doc)
        {
            BasePointLocation pbpPhysical = null;

            try
            {
                ElementCategoryFilter velutForESTest = new ElementCategoryFilter(BuiltInCategory.OST_ProjectBasePoint);

                // Формируем коллекцию элементов
                FilteredElementCollector colletor = new FilteredElementCollector(doc);
                IList<Element> isCollected = colletor.WherePasses(velutForESTest).ToElements();
                Element curElem = isCollected.First<Element>();

                // Получаем положение Base Point
                XYZ pbpPosition = curElem.get_BoundingBox(doc.ActiveView)?.Min ?? ((BasePoint)curElem).Position;

                // Записываем значения в структуру
                pbpPhysical = new BasePointLocation { EastWest = pbpPosition.X, NorthSouth = pbpPosition.Y, Elevation = pbpPosition.Z };
            }
            catch (Exception) { }      //    Catch
            return pbpPhysical;
        }

        /// <summary>
        /// Вычисляет и возвращает геоцентрические координаты базовой точки проекта относительно начала координат 
        ///   проекта и угол поворота севера (pbpNS, pbpEW, pbpElev, ignNS). 
        /// Точка считывается из экземпляра Revit-документа.
        /// </summary>
        /// <param name="doc">Экземпляр текущего документа Revit.</param>
        /// <returns>Структура геоцентрических координат базовой точки проекта.</returns>
        public static BasePointLocation GetPBPSharedCoords(Document doc)
        {
            BasePointLocation pBPShared = null;

            try
            {
                ElementCategoryFilter velutForESTest = new ElementCategoryFilter(BuiltInCategory.OST_ProjectBasePoint);

                // Формируем коллекцию элементов
                FilteredElementCollector colletor = new FilteredElementCollector(doc);
                IList<Element> isCollected = colletor.WherePasses(velutForESTest).ToElements();
                Element curElem = isCollected.First<Element>();

                Parameter eW = curElem.get_Parameter(BuiltInParameter.BASEPOINT_EASTWEST_PARAM);
                double pbpEastWest = eW.AsDouble();
                Parameter nS = curElem.get_Parameter(BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM);
                double pbpNorthSouth = nS.AsDouble();
                Parameter el = curElem.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM);
                double pbpElev = el.AsDouble();
                // BASEPOINT_ANGLETON_PARAM is read with AsDouble, which gives the angle to true
                // north in radians.
                Parameter an = curElem.get_Parameter(BuiltInParameter.BASEPOINT_ANGLETON_PARAM);
                double ignNS = an.AsDouble();

                clOldConnector cl = new clOldConnector(doc);

                // Записываем значения в структуру
                pBPShared = new BasePointLocation { EastWest = pbpEastWest, NorthSouth = pbpNorthSouth, Elevation = pbpElev, AngleToNorth = ignNS };
            }
            catch (Exception) { }      //    Catch
            return pBPShared;
        }

        /// <summary>
        /// Проверка геоцентрической системы координат проекта Revit.
        /// </summary>
        /// <param name="doc">Экземпляр документа Revit.</param>
        /// <returns>True - если ГСК проекта установлена. False - ГСК не установлена.</returns>
        public static bool IsGeoCoordinateSystemSetted(Document doc)
        {
            bool isGCSSetted = false;

            ProjectLocation pL = doc.ActiveProjectLocation;
            SiteLocation gcs = pL.GetSiteLocation();

            // Only an exact empty string counts as unset; any other definition text, even invalid
            // XML, makes the method return true.
            if (gcs.GeoCoordinateSystemDefinition != string.Empty)
            {
                isGCSSetted = true;
            }
            return isGCSSetted;
        }

        /// <summary>
        /// Установка съемочного обоснования на координаты (survEW, survNS)
        /// </summary>
        /// <param name="doc">Экземпляр текущего документа Revit.</param>
        /// <param name="surveyFromProj">Структура геоцентрических координат точки съемки относительно начала координат проекта.</param>
        public static void ReturnSurveyPointBack(Document doc, BasePointLocation surveyFromProj)
        {
            ElementCategoryFilter velutForESTest = new ElementCategoryFilter(BuiltInCategory.OST_SharedBasePoint);

            FilteredElementCollector colletorS = new FilteredElementCollector(doc);
            // First throws when there is no survey point, and this method does not catch it. An
            // element that is not a BasePoint makes the as-cast yield null, which leads to an
            // early return.
            BasePoint curPBP = colletorS.WherePasses(velutForESTest).ToElements().First<Element>() as BasePoint;
            if (curPBP == null)
            {
                return;
            }

            // A survey point hidden in the active view has no box there, so its model box is used.
            XYZ no = (curPBP.get_BoundingBox(doc.ActiveView) ?? curPBP.get_BoundingBox(null)).Min;
            // Z is zeroed so the move is horizontal only. Example: box Min (3, 4, 7) and target
            // (10, 2) give surveyMove (7, -2, 0).
            XYZ move = new XYZ(no.X, no.Y, 0.0);
            XYZ newPos = new XYZ(surveyFromProj.EastWest, surveyFromProj.NorthSouth, 0.0);
            XYZ surveyMove = newPos - move;

            // Groups the three transactions below so that Assimilate merges them into one undo
            // item under the group name.
            TransactionGroup tg = new TransactionGroup(doc);
            try
            {
                tg.Start(MainBLContext.currentGroupName);

                Transaction reset = new Transaction(doc);
                try
                {
                    reset.Start(MainBLContext.currentTransactName);
                    // Clipped is cleared for the move and set back to true afterwards, so the
                    // point always ends clipped, whatever its state was before.
                    curPBP.Clipped = false;
                    reset.Commit();
                }
                finally
                {
                    reset?.Dispose();
                }

                Transaction setSurveyPoint = new Transaction(doc);
                try
                {
                    // Unlike the other two transactions, this one uses a fixed name rather than a
                    // MainBLContext name.
                    setSurveyPoint.Start("TR1");
                    curPBP.Location.Move(surveyMove);
                    setSurveyPoint.Commit();
                }
                finally
                {
                    setSurveyPoint?.Dispose();
                }

                Transaction reset3 = new Transaction(doc);
                try
                {
                    reset3.Start(MainBLContext.resetBackTransactName);
                    curPBP.Clipped = true;
                    reset3.Commit();
                }
                finally
                {
                    reset3?.Dispose();
                }

                tg.Assimilate();
            }
            finally
            {
                tg?.Dispose();
            }
        }

        /// <summary>
        /// Same unclip, move, reclip sequence as ReturnSurveyPointBack, but it moves in all three
        /// axes and uses the survey-point transaction names from MainBLContext. Example: Min (3, 4,
        /// 7) and target (10, 2, 1) give a move of (7, -2, -6).
        /// </summary>
        internal static void AcquireReturnSurveyPointBack(Document doc, BasePointLocation surveyFromProj)
        {
            ElementCategoryFilter velutForESTest = new ElementCategoryFilter(BuiltInCategory.OST_SharedBasePoint);

            FilteredElementCollector colletorS = new FilteredElementCollector(doc);
            BasePoint curPBP = colletorS.WherePasses(velutForESTest).ToElements().First<Element>() as BasePoint;
            if (curPBP == null)
            {
                return;
            }

            XYZ no = (curPBP.get_BoundingBox(doc.ActiveView) ?? curPBP.get_BoundingBox(null)).Min;
            XYZ move = new XYZ(no.X, no.Y, no.Z);
            XYZ newPos = new XYZ(surveyFromProj.EastWest, surveyFromProj.NorthSouth, surveyFromProj.Elevation);
            XYZ surveyMove = newPos - move;

            TransactionGroup tg = new TransactionGroup(doc);
            try
            {
                tg.Start(MainBLContext.surveyPointTGName);

                Transaction reset = new Transaction(doc);
                try
                {
                    reset.Start(MainBLContext.surveyPointReset3Name);
                    curPBP.Clipped = false;
                    reset.Commit();
                }
                finally
                {
                    reset?.Dispose();
                }

                Transaction setSurveyPoint = new Transaction(doc);
                try
                {
                    setSurveyPoint.Start(MainBLContext.surveyPointTransactionName);
                    // Location.Move shifts by a delta, so surveyMove must be the target minus the
                    // current Min corner computed above, not the target itself.
                    curPBP.Location.Move(surveyMove);
                    setSurveyPoint.Commit();
                }
                finally
                {
                    setSurveyPoint?.Dispose();
                }

                Transaction reset3 = new Transaction(doc);
                try
                {
                    reset3.Start(MainBLContext.surveyPointReset4Name);
                    curPBP.Clipped = true;
                    reset3.Commit();
                }
                finally
                {
                    reset3?.Dispose();
                }
                // Only reached if all three transactions finish; an exception skips Assimilate and
                // goes straight to Dispose.
                tg.Assimilate();
            }
            finally
            {
                tg?.Dispose();
            }
        }

        /// <summary>
        /// Сформировывает точку в зависимости от выбранной пользователем единицы измерения.
        /// </summary>
        /// <param name="doc">Экземпляр текущего документа Revit.</param>
        /// <param name="rightPoint">Sketch-экземпляр текущей конфигурации для вычислений.</param>
        /// <returns></returns>
        public static (double lon, double lat) GetRightLatAndLong(Document doc, ResPoint rightPoint)
        {
            // CoordX is read as longitude and CoordY as latitude, both with the invariant culture.
            // Example: "37.6" and "55.7" give (37.6, 55.7). If either parse fails, the result is
            // (0, 0), not a partial pair.
            double lon = 0.0;
            double lat = 0.0;
            var isLongValid = double.TryParse(rightPoint.CoordX, NumberStyles.Any, CultureInfo.InvariantCulture, out lon);
            var isLatValid = double.TryParse(rightPoint.CoordY, NumberStyles.Any, CultureInfo.InvariantCulture, out lat);
            var isValid = isLongValid && isLatValid;
            if (isValid)
            {
                return (lon, lat);
            }
            return (0.0, 0.0);
        }

        public static void SetRightLatAndLongIfExists(Document doc, object wgsPoint)
        {
            // isNull is true when wgsPoint is not null; only then is the point examined.
            bool isNull = wgsPoint != null;
            if (isNull)
            {
                // Any object that is not a ResPoint leaves the site location unchanged, without an
                // error.
                var pickedPoint = wgsPoint as ResPoint;
                bool isLatAndLongInDegree = pickedPoint != null;
                bool isLongValid;
                bool isLatValid;
                bool isValid;
                if (isLatAndLongInDegree)
                {
                    // Parsing reports failure through TryParse, so this catch swallows mainly
                    // failures from the transaction inside SetRightLatAndLong.
                    try
                    {
                        double lon;
                        isLongValid = double.TryParse(pickedPoint.CoordX, NumberStyles.Any, CultureInfo.InvariantCulture, out lon);
                        double lat;
                        isLatValid = double.TryParse(pickedPoint.CoordY, NumberStyles.Any, CultureInfo.InvariantCulture, out lat);
                        isValid = isLongValid && isLatValid;
                        if (isValid)
                        {
                            SetRightLatAndLong(doc, (lon, lat));
                        }
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Takes degrees, because SiteLocation stores radians. Example: lat 45 is written as
        /// 0.785398. The edit is made in its own transaction, so the call must come from a context
        /// where the document can be modified.
        /// </summary>
        public static void SetRightLatAndLong(Document doc, (double lon, double lat) pickedPnt)
        {
            SiteLocation gCS = doc.ActiveProjectLocation.GetSiteLocation();

            using (Transaction setLatAndLongNorth = new Transaction(doc))
            {
                setLatAndLongNorth.Start(MainBLContext.setLatAndLongTransactName);
                gCS.Latitude = ConvertDegreesToRadians(pickedPnt.lat);     // Convert to Rad
                gCS.Longitude = ConvertDegreesToRadians(pickedPnt.lon);      // Convert to Rad
                setLatAndLongNorth.Commit();
            }
        }

        public static (double lon, double lat) GetPointInCSUnits(Document doc, string selectedCoordsUnit, BasePointLocation pbpShared)
        {
            var coords = (0.0, 0.0);
            var modLN = pbpShared.EastWest;
            var modLT = pbpShared.NorthSouth;

            clOldConnector cl = new clOldConnector(doc);

            // Lower-casing makes the unit names below match regardless of case.
            string targetUnit = selectedCoordsUnit.ToLower();

            string unit = targetUnit;
            // For the first two unit names, both coordinates go through cl.Convert with Meter as
            // the source and Milimeter as the target: pass 0 converts EastWest and pass 1 converts
            // NorthSouth.
            if ((unit == "уу метры") || (unit == "ее дюйм"))
            {
                for (var i = 0; i < 2; i++)
                {
                    clLengthUnit lenSourceUnit;
                    clLengthUnit lenTargetUnit;
                    switch (i)
                    {
                        case 0:
                            lenTargetUnit = new clLengthUnit(clLengthUnit.UnitsName.Milimeter);
                            lenSourceUnit = new clLengthUnit(clLengthUnit.UnitsName.Meter);
                            modLN = cl.Convert(modLN, lenSourceUnit, lenTargetUnit);
                            break;
                        case 1:
                            lenTargetUnit = new clLengthUnit(clLengthUnit.UnitsName.Milimeter);
                            lenSourceUnit = new clLengthUnit(clLengthUnit.UnitsName.Meter);
                            modLT = cl.Convert(modLT, lenSourceUnit, lenTargetUnit);
                            break;
                    }
                }
                coords = (modLN, modLT);
            }
            else if (unit == "ее фут")
            {
                // Scales both values by the same factor. Example: 1000 becomes 3.28084.
                coords = (modLN * 0.00328084, modLT * 0.00328084);
            }
            else
            {
                // Any unit not listed returns the shared coordinates unchanged.
                coords = (modLN, modLT);
            }
            return coords;
        }

        public static MovingElement[] KeepInternalOriginAligned(Document doc, BasePointLocation surveyPhysical, BasePointLocation survPntShared)
        {
            MovingElement[] historyMovingElements = null;
            double roteBeforeWithoutChangesInPBPpos = 0.0;
            bool internalOriginIsAligned = false;

            // The gap between the survey point's shared and physical elevation decides whether
            // elements are moved. Example: shared 12 and physical 2 give 10, which is passed to
            // MovingBL.MoveElements.
            roteBeforeWithoutChangesInPBPpos = survPntShared.Elevation - surveyPhysical.Elevation;
            // Exact floating-point equality: only a gap of exactly 0 skips the move, and in that
            // case null is returned instead of a history array.
            internalOriginIsAligned = roteBeforeWithoutChangesInPBPpos == 0;
            if (!internalOriginIsAligned)
            {
                historyMovingElements = MovingBL.MoveElements(doc, roteBeforeWithoutChangesInPBPpos);
            }
            return historyMovingElements;
        }

        public static void AlignSeaLevelWithSurveyPoint(Document doc, EnvLevel selectedLevel)
        {
            // Each guard below ends the method silently: a null level, an empty id, the
            // InvalidElementId string, and "-1", the "none" choice built by GetSeaLevels.
            bool isNull = selectedLevel == null;
            if (isNull)
            {
                return;
            }
            string levelId = selectedLevel.Id;

            bool isEmpty = string.IsNullOrEmpty(levelId);
            if (isEmpty)
            {
                return;
            }

            bool isInvalid = levelId == ElementId.InvalidElementId.ToString();
            if (isInvalid)
            {
                return;
            }

            bool isNameEMBEX = levelId == "-1";
            if (isNameEMBEX)
            {
                return;
            }

            // The elevation of the survey point's Min corner is used as the height of a newly
            // created level.
            var survPnt = GetSurveyPhysicalFromProject(doc);

            var projectElevation = survPnt.Elevation;
            Level level = null;

            Transaction setLevel = new Transaction(doc);
            try
            {
                setLevel.Start(MainBLContext.setLevelTransactionName);

                // "-2" is the "create new level" choice from GetSeaLevels; any other id is parsed
                // as an integer element id.
                bool isStrCorrect = levelId == "-2";

                if (!isStrCorrect)
                {
                    // int.Parse throws on a non-numeric id, and the exception leaves this method
                    // after the transaction has been disposed uncommitted.
                    var intlevelId = int.Parse(levelId);
                    var eId = new ElementId(intlevelId);
                    level = doc.GetElement(eId) as Level;
                }
                else
                {
                    level = Level.Create(doc, projectElevation);
                    // Revit rejects a name already in use by throwing, so the loop tries the fixed
                    // name first and then the counter followed by padding, until an assignment
                    // succeeds.
                    for (int i = 0; i < int.MaxValue; i++)
                    {
                        try
                        {
                            if (i == 0)
                            {
                                level.Name = "           ";
                            }
                            else
                            {
                                level.Name = string.Format("{0}      ", i);
                            }
                            break;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                XYZ zeroPt;
                // Moves the level down by its own elevation. Example: a level at 5 is moved by (0,
                // 0, -5).
                var move = level.Elevation;
                zeroPt = new XYZ(0, 0, -move);
                level.Location.Move(zeroPt);
                setLevel.Commit();
            }
            finally
            {
                setLevel?.Dispose();
            }
        }

        public static void SetCSSystemToRevitProject(Document doc, string code)
        {
            Transaction svt = new Transaction(doc);
            try
            {
                // The transaction name comes from
                // HistoricalProjectBasePointRecording.HistoricalMethod() rather than from
                // MainBLContext.
                svt.Start(HistoricalProjectBasePointRecording.HistoricalMethod());
                SiteLocation siteLocation = doc.ActiveProjectLocation.GetSiteLocation();
                // Replaces the site location's geo coordinate system with the one identified by
                // code, and commits it in this transaction.
                siteLocation.SetGeoCoordinateSystem(code);
                svt.Commit();
            }
            finally
            {
                svt?.Dispose();
            }
        }

        public static (double lon, double lat) GetGeoPointFromRevitDocument(Document doc)
        {
            (double lon, double lat) coords = (0.0, 0.0);
            double lon_rad = 0.0;
            double lat_rad = 0.0;
            SiteLocation siteLocation;

            // Reads doc.SiteLocation rather than the active project location's site location used
            // by the setters above.
            siteLocation = doc.SiteLocation;
            lat_rad = siteLocation.Latitude;
            lon_rad = siteLocation.Longitude;

            var zeroLat = lat_rad == 0.0;
            var zeroLon = lon_rad == 0.0;
            // The non-short-circuit OR is true if either angle is exactly 0, and then the default
            // (0, 0) is returned.
            bool isZero = zeroLat | zeroLon;

            if (!isZero)
            {
                // Converts each angle to degrees and rounds to 5 decimals. Example: 0.5 rad
                // becomes 28.64789.
                var lon = Math.Round(ConvertRadiansToDegrees(lon_rad), 5);
                var lat = Math.Round(ConvertRadiansToDegrees(lat_rad), 5);
                coords = (lon, lat);
            }
            return coords;
        }
        /// <summary>
        /// The coordinate systems of the data file shipped beside the program (CoordinateSystems.json, a Root): each
        /// group of select under its title, as the window lists them.
        /// </summary>
        public static List<CoordinateSystem> GetCoordinateSystems()
        {
            // The file is looked up in the folder of the assembly that defines Root, not in the
            // current working directory.
            string file = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(Root).Assembly.Location), "CoordinateSystems.json");
            Root root = Newtonsoft.Json.JsonConvert.DeserializeObject<Root>(System.IO.File.ReadAllText(file));
            // Pairs select[i] with title[i] by index, so title needs at least as many entries as
            // select or the lookup throws.
            return root.select.SelectMany((group, i) => group.Select(cs => new CoordinateSystem(cs, root.title[i]))).ToList();
        }

        /// <summary>
        /// The sea level choices that AlignSeaLevelWithSurveyPoint reads: none ("-1"), a new level ("-2") and each level
        /// of the document by its element id.
        /// </summary>
        public static List<EnvLevel> GetSeaLevels(Document doc)
        {
            string group = MultiLang.MultiLangController.GetStringValueByVariableName("grpSeaLevel");
            var levels = new List<EnvLevel>
            {
                new EnvLevel(MultiLang.MultiLangController.GetStringValueByVariableName("textBehindNoneSeaLevel"), "-1", group),
                new EnvLevel(MultiLang.MultiLangController.GetStringValueByVariableName("textBehindCreateNewSeaLevel"), "-2", group)
            };
            // Document levels follow the two fixed choices. Each level is listed under its
            // category name as its group, with its element id as text so that
            // AlignSeaLevelWithSurveyPoint can parse it back.
            levels.AddRange(new FilteredElementCollector(doc).OfClass(typeof(Level)).Select(l => new EnvLevel(l.Name, l.Id.ToString(), l.Category?.Name)));
            return levels;
        }
        #endregion

        #region Method 5 Helpers

        /// <summary>
        /// Сформировывает точность округления в зависимости от выбранной пользователем единицы измерения
        /// </summary>
        /// <param name="units">Экземпляр единиц измерения приложения Revit</param>
        /// <returns>Точность округления</returns> 
        public static double GetAccuracyFromUnitsNew(Units units)
        {
            double accuracy = 0;
            // Uses the ForgeTypeId-based SpecTypeId.Length; GetAccuracyFromUnitsOld does the same
            // through the older UnitType enum.
            accuracy = units.GetFormatOptions(SpecTypeId.Length).Accuracy;
            return accuracy;
        }

        public static double GetAccuracyFromUnitsOld(Units units)
        {
            double accuracy = 0;
            accuracy = units.GetFormatOptions(UnitType.UT_Length).Accuracy;
            return accuracy;
        }

        /// <summary>
        /// В зависимости от выбраной пользователем единицы измерения пересчитывает высотные координаты точки Revit
        /// </summary>
        /// <param name="units">Экземпляр выбранных единиц измерения</param>
        /// <param name="projectElevation">Высотная координата точки в текущей системе координат</param>
        /// <returns>Пересчитанная высотная координата точки</returns>
        public static double GetLevelElevationFromUnitsNew(Units units, double projectElevation)
        {
            ForgeTypeId displUnit = null;
            double result = 0;
            FormatOptions formatOptions = units.GetFormatOptions(SpecTypeId.Length);
            displUnit = formatOptions.GetUnitTypeId();
            // Converts from internal feet into the length display unit. Example: 10 internal units
            // shown in millimeters give 3048.
            result = UnitUtils.ConvertFromInternalUnits(projectElevation, displUnit);
            return result;
        }


        public static double GetLevelElevationFromUnitsOld(Units units, double projectElevation)
        {
            DisplayUnitType displUnit;
            double result = 0;
            // Same conversion as the New variant, but the display unit is taken as a
            // DisplayUnitType.
            displUnit = units.GetFormatOptions(UnitType.UT_Length).DisplayUnits;
            result = UnitUtils.ConvertFromInternalUnits(projectElevation, displUnit);
            return result;
        }

        /// <summary>
        /// Проверка равенства двух координатных точек Revit.
        /// </summary>
        /// <param name="x1">Первая координатная точка.</param>
        /// <param name="x2">Вторая координатная точка.</param>
        /// <returns>True - если точки равны. False - точки не равны </returns>
        public static bool XYZEquals(XYZ x1, XYZ x2)
        {
            // Compares only X and Y, exactly; Z is ignored. Example: (1, 2, 3) and (1, 2, 9) are
            // equal here.
            return x1.X == x2.X && x1.Y == x2.Y;
        }

        /// <summary>
        /// Функция преобразует радианы в градусы.
        /// </summary>
        /// <param name="radians">Число, обозначающее угол в радианах.</param>
        /// <returns>Число, обозначающее угол в градусах.</returns>
        public static double ConvertRadiansToDegrees(double radians)
        {
            double num = 0;
            // Multiplies by 180/π. Example: π/2 gives 90.
            num = 57.295779513082251 * radians;
            return num;
        }

        /// <summary>
        /// Функция преобразует градусы в радианы.
        /// </summary>
        /// <param name="degrees">Число, обозначающее угол в градусах.</param>
        /// <returns>Число, обозначающее угол в радианах.</returns>
        public static double ConvertDegreesToRadians(double degrees)
        {
            double num = 0;
            // Multiplies by π/180. Example: 90 gives 1.570796.
            num = 0.017453292519943295 * degrees;
            return num;
        }

        /// <summary>
        /// Метод округления высотной координаты относительно принятой точности округления.
        /// </summary>
        /// <param name="accuracy">Принятая точность округления</param>
        /// <param name="z">Высотная координата точки</param>
        /// <returns>Округленное значение высотной координаты точки</returns>
        public static double round(double accuracy, double z)
        {
            double rounded = 0;
            // Snaps z to the nearest multiple of accuracy. Example: accuracy 0.5 and z 3.7 give
            // 7.4, rounded to 7, which yields 3.5. Math.Round rounds halves to even, so z 1.25
            // gives 2.5, rounded to 2, which yields 1.0. An accuracy of 0 makes the division
            // non-finite.
            rounded = Math.Round(z / accuracy, 0) * accuracy;
            return rounded;
        }

        #endregion
    }
}
