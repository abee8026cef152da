/*
 * Edits walls through three public constructors that all follow one pattern. A chained private
 * constructor initialises the Transmitter and, by default, stops the document's updaters. The edit
 * then runs inside try, and a failure is rethrown or dropped according to isThrowException. The
 * finally block restarts the updaters when runUpdaterAfter is set. Walls replaced by the
 * line-based or profile-based edits collect in _replacedWalls, and static helpers read the top and
 * bottom instance ids stored on a wall.
 */
using Autodesk.Revit.DB;

using Autodesk.Revit.UI;

using System;

using System.Collections.Generic;

using System.Linq;

using WalEditorAdvanced;

using WalEditorAdvanced.Common;

using WalEditorAdvanced.General;

using WalEditorAdvanced.IoC;

using WalEditorAdvanced.StorageWork;

using WalEditorAdvancedCore;



namespace WalEditorAdvanced

{
    public class WallEditorAdvanced

    {

        /// <summary>
        /// Filled by reference in the line and profile edits; the solid-based constructor leaves it
        /// empty.
        /// </summary>
        List<Wall> _replacedWalls = new List<Wall>();



        /// <summary>
        /// Setup chained from the profile constructor: it initialises the Transmitter, then stops
        /// the active document's updaters if asked.
        /// </summary>
        WallEditorAdvanced(UIApplication uiapp, List<Wall> lstWall, bool stopUpdater = true)

        {

            TransmitterInit.Run(uiapp);



            if (stopUpdater)

                Transmitter.listUpdaterController.Stop(uiapp.ActiveUIDocument.Document, true);

        }



        /// <summary>
        /// Same setup, chained from the solid-based and line-based constructors.
        /// </summary>
        WallEditorAdvanced(UIApplication uiapp, bool stopUpdater = true)

        {

            TransmitterInit.Run(uiapp);



            if (stopUpdater)

                Transmitter.listUpdaterController.Stop(uiapp.ActiveUIDocument.Document, true);

        }



        /// <summary>
        /// Edits walls from their top and bottom solid sets, using the container's Recalculator.
        /// </summary>
        public WallEditorAdvanced(UIApplication uiapp,

            List<(

                Wall wall,

                List<Solid> solidTop

                , List<Solid> solidBot

                )> lst, bool stopUpdaterBefore = true, bool runUpdaterAfter = true, bool isThrowException = true

                ) : this(uiapp, stopUpdaterBefore)

        {

            try

            {

                WalEditorAdvancedGeneral.Run(lst, IoCContainer.Recalculator);

            }

            catch (Exception ex)

            {

                Common(ex, isThrowException);

            }

            finally

            {

                // Runs even after a failure, so updaters restart whenever runUpdaterAfter is true,
                // including when stopUpdaterBefore was false.
                Common(uiapp.ActiveUIDocument.Document, runUpdaterAfter);

            }

        }



        /// <summary>
        /// Edits each wall along its own point list and appends any replaced walls to
        /// _replacedWalls.
        /// </summary>
        public WallEditorAdvanced(UIApplication uiapp,

            List<(

                Wall wall,

                List<XYZ> line)> lst, bool stopUpdaterBefore = true, bool runUpdaterAfter = true, bool isThrowException = true

            ) : this(uiapp, stopUpdaterBefore)

        {

            try

            {

                WalEditorAdvancedGeneral.Run(lst, IoCContainer.Recalculator, ref _replacedWalls);

            }

            catch (Exception ex)

            {

                Common(ex, isThrowException);

            }

            finally

            {

                Common(uiapp.ActiveUIDocument.Document, runUpdaterAfter);

            }

        }



        /// <summary>
        /// Applies one shared top profile and one shared bottom profile to every wall in walls.
        /// </summary>
        public WallEditorAdvanced(UIApplication uiapp,

            List<Wall> walls,

            List<XYZ> profileTop,

            List<XYZ> profileBot, bool stopUpdaterBefore = true, bool runUpdaterAfter = true, bool isThrowException = true)

        : this(uiapp, walls, stopUpdaterBefore)

        {

            try

            {

                EditWallWithLocationPoint.Run(uiapp, walls, profileTop, profileBot, ref _replacedWalls);

            }

            catch (Exception ex)

            {

                Common(ex, isThrowException);

            }

            finally

            {

                Common(uiapp.ActiveUIDocument.Document, runUpdaterAfter);

            }



        }



        /// <summary>
        /// When isThrowException is true, throws a new Exception with no message or inner
        /// exception. When false, the error stops here and the constructor completes normally.
        /// </summary>
        void Common(Exception ex, bool isThrowException)

        {

            if (isThrowException)

            {

                ex.ToString();

                throw new Exception();

            }

            else

                ex.ToString();

        }



        void Common(Document doc, bool runUpdater)

        {

            if (runUpdater)

                Transmitter.listUpdaterController.Run(doc, true);

        }



        /// <summary>
        /// Collects the top ids, then the bottom ids. Returns null when the wall has no storage to
        /// read. A field that is empty or equal to the text compared below adds nothing.
        /// </summary>
        public static List<ElementId> GetInstanceIds(Wall wall)

        {

            List<ElementId> elementIds = new List<ElementId>();



            ElementStorage elementStorage = new ElementStorage(wall);



            if (elementStorage.noStorageToRead) return null;



            if (

                elementStorage.Read(SFN.Wll.TopInstanceId) != string.Empty &&

                elementStorage.Read(SFN.Wll.TopInstanceId) != "Отсутствует")

            {

                // Every piece goes through StringToElementId without an IsInt filter, so a piece
                // such as "12a" becomes InvalidElementId instead of being dropped.
                List<ElementId> topIds = elementStorage.Read(SFN.Wll.TopInstanceId)

                 .ToListOfString(',').Select(x => x.StringToElementId()).ToList();

                elementIds.AddRange(topIds);

            }



            if (

                elementStorage.Read(SFN.Wll.BottomInstanceId) != string.Empty &&

                elementStorage.Read(SFN.Wll.BottomInstanceId) != "Отсутствует")

            {

                List<ElementId> botIds = elementStorage.Read(SFN.Wll.BottomInstanceId)

               .ToListOfString(',').Select(x => x.StringToElementId()).ToList();

                elementIds.AddRange(botIds);
            }



            return elementIds;
        }



        /// <summary>
        /// Reads one side only and filters pieces with IsInt, so empty pieces and non-numeric text
        /// yield no ids.
        /// </summary>
        public static List<ElementId> GetInstanceIds(Wall wall, bool isTop)

        {

            ElementStorage elementStorage = new ElementStorage(wall);



            if (elementStorage.noStorageToRead) return null;



            string topOrBotId;



            if (isTop)

                topOrBotId = SFN.Wll.TopInstanceId;

            else

                topOrBotId = SFN.Wll.BottomInstanceId;



            return elementStorage.Read(topOrBotId)

                 .ToListOfString(',').Where(x => x.IsInt()).Select(x => x.StringToElementId()).ToList();



        }



        /// <summary>
        /// Reads the field named by solidLocation.InstanceId as a single id. A comma list or other
        /// non-numeric text gives InvalidElementId, and a wall without storage gives null.
        /// </summary>
        public static ElementId GetInstanceId(Wall wall, WalEditorAdvanced.FamilyWork.ISolidLocation solidLocation)

        {

            ElementStorage elementStorage = new ElementStorage(wall);



            if (elementStorage.noStorageToRead) return null;



            return elementStorage.Read(solidLocation.InstanceId).StringToElementId();

        }





        /// <summary>
        /// Returns the live list rather than a copy, so callers share it with this object.
        /// </summary>
        public List<Wall> GetReplacedLineWall()

        {

            return _replacedWalls;

        }



    }
}
