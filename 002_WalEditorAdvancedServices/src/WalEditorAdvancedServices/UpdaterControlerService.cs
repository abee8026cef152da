/*
 * Reads updater settings from the registry and switches the updater on or off. Each Register flag
 * reads a named value under the key from AdviceAboutHostSide(), creating it with a default when
 * absent, and compares the trimmed text with AssembleSound(). UpdaterControlerService ties a
 * storage object to one document, but its run state is a single static flag shared by every
 * instance.
 */
using Storage;
using System;

namespace WalEditorAdvancedServices
{
    public static partial class Register
    {
        public static bool UseLocationPoint()
        {
            string themeName;
            themeName = Fn.ReadValueFromRegisterAndCreateIfNotExist(AdviceAboutHostSide(), AboutThemeWorkingWithRegister(), IdsBefore.stringIddddd);
            // Only an exact match after trimming gives true; any other text, including empty,
            // gives false.
            if (themeName.Trim() == AssembleSound())
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same test as UseLocationPoint, applied to the value named by weAreWorkingTogether().
        /// </summary>
        public static bool NeedCreateUnitTest()
        {
            string themeName;
            themeName = Fn.ReadValueFromRegisterAndCreateIfNotExist(AdviceAboutHostSide(), weAreWorkingTogether(), IdsBefore.stringIddddd);
            if (themeName.Trim() == AssembleSound())
            {
                return true;
            }
            return false;
        }
        public static double MaxAngnleBetweenTangent()
        {
            string themeName;
            themeName = Fn.ReadValueFromRegisterAndCreateIfNotExist(AdviceAboutHostSide(), DropAlert(), IdsAfter.uiuiIDDDD);
            return Convert.ToDouble(themeName);
        }
        public static bool ShowProgressFormDuringUpdater()
        {
            string themeName;
            // The default written here is the very text compared below, so a value left at its
            // default yields true.
            themeName = Fn.ReadValueFromRegisterAndCreateIfNotExist(AdviceAboutHostSide(), PersonallyWantYou(), AssembleSound());
            if (themeName.Trim() == AssembleSound())
            {
                return true;
            }
            return false;
        }
    }
    class UpdaterControlerService : ClDataStorage
    {
        /// <summary>
        /// Static, so Stop on any document's service makes GetState report Stopped for every
        /// document.
        /// </summary>
        public static bool UpdaterControlerServiceIsStart = false;
        private Autodesk.Revit.DB.Document doc;
        public UpdaterControlerService(Autodesk.Revit.DB.Document _doc) : base(_doc)
        {
            doc = _doc;
        }
        public void Stop(bool useTransaction = true)
        {
            UpdaterControlerServiceIsStart = false;
        }
        public void Run(bool useTransaction = true)
        {
            try
            {
                UpdaterControlerServiceIsStart = true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
        public UpdaterState GetState(bool useTransaction = true)
        {
            if (UpdaterControlerServiceIsStart)
            {
                return UpdaterState.Working;
            }
            return UpdaterState.Stopped;
        }
    }
    /// <summary>
    /// Working is the first member and so the enum's default value, zero.
    /// </summary>
    public enum UpdaterState
    {
        Working,
        Stopped
    }
}
