using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace prjUE.My.Resources
{
    [DebuggerNonUserCode]
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    internal class MultiLangResources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal MultiLangResources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (((object)resourceMan == null))
                {
                    ResourceManager temp = new ResourceManager("prjUE.MultiLangResources", typeof(My.Resources.MultiLangResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }

            set
            {
                resourceCulture = value;
            }
        }

        internal static string btnCancel
        {
            get
            {
                return ResourceManager.GetString("btnCancel", resourceCulture);
            }
        }

        internal static string gbCalculate
        {
            get
            {
                return ResourceManager.GetString("gbCalculate", resourceCulture);
            }
        }

        internal static string gbDraw
        {
            get
            {
                return ResourceManager.GetString("gbDraw", resourceCulture);
            }
        }

        internal static string gbProgress
        {
            get
            {
                return ResourceManager.GetString("gbProgress", resourceCulture);
            }
        }

        internal static string lbRailing
        {
            get
            {
               return ResourceManager.GetString("lbRailing", resourceCulture);
            }
        }

        internal static string lbTopography
        {
            get
            {
                return ResourceManager.GetString("lbTopography", resourceCulture);
            }
        }

        internal static string msgAssociatedViewNotFound
        {
            get
            {
                return ResourceManager.GetString("msgAssociatedViewNotFound", resourceCulture);
            }
        }

        internal static string msgCaptionAttention
        {
            get
            {
                return ResourceManager.GetString("msgCaptionAttention", resourceCulture);
            }
        }

        internal static string msgCaptionMessage
        {
            get
            {
                return ResourceManager.GetString("msgCaptionMessage", resourceCulture);
            }
        }

        internal static string msgCheckPairsText
        {
            get
            {
                return ResourceManager.GetString("msgCheckPairsText", resourceCulture);
            }
        }

        internal static string msgClickToFaceOfSelectedWallsText
        {
            get
            {
                return ResourceManager.GetString("msgClickToFaceOfSelectedWallsText", resourceCulture);
            }
        }

        internal static string msgCompleted
        {
            get
            {
                return ResourceManager.GetString("msgCompleted", resourceCulture);
            }
        }

        internal static string msgDoesNotWorkWithSlantedText
        {
            get
            {
                return ResourceManager.GetString("msgDoesNotWorkWithSlantedText", resourceCulture);
            }
        }

        internal static string msgDoesNotWorkWithTaperedText
        {
            get
            {
                return ResourceManager.GetString("msgDoesNotWorkWithTaperedText", resourceCulture);
            }
        }

        internal static string msgNoneSelectedFacesText
        {
            get
            {
                return ResourceManager.GetString("msgNoneSelectedFacesText", resourceCulture);
            }
        }

        internal static string msgNoWallsToUpdate
        {
            get
            {
                return ResourceManager.GetString("msgNoWallsToUpdate", resourceCulture);
            }
        }

        internal static string msgParameterMoreText
        {
            get
            {
                return ResourceManager.GetString("msgParameterMoreText", resourceCulture);
            }
        }

        internal static string msgPhasesAreDifferent
        {
            get
            {
                return ResourceManager.GetString("msgPhasesAreDifferent", resourceCulture);
            }
        }

        internal static string msgSelect3DviewText
        {
            get
            {
                return ResourceManager.GetString("msgSelect3DviewText", resourceCulture);
            }
        }

        internal static string msgSelectWallsText
        {
            get
            {
                return ResourceManager.GetString("msgSelectWallsText", resourceCulture);
            }
        }

        internal static string msgSomeGroundLinesText
        {
            get
            {
                return ResourceManager.GetString("msgSomeGroundLinesText", resourceCulture);
            }
        }

        internal static string msgValidationAreaIsBig
        {
            get
            {
                return ResourceManager.GetString("msgValidationAreaIsBig", resourceCulture);
            }
        }

        internal static string msgViewDoesntHaveWallLayoutData
        {
            get
            {
                return ResourceManager.GetString("msgViewDoesntHaveWallLayoutData", resourceCulture);
            }
        }

        internal static string msgWallLayoutUpdated
        {
            get
            {
                return ResourceManager.GetString("msgWallLayoutUpdated", resourceCulture);
            }
        }

        internal static string msgWallsNotConnectedText
        {
            get
            {
                return ResourceManager.GetString("msgWallsNotConnectedText", resourceCulture);
            }
        }

        internal static string msgWantToContinue
        {
            get
            {
                return ResourceManager.GetString("msgWantToContinue", resourceCulture);
            }
        }

        internal static string pickObjectSelectWalls
        {
            get
            {
                return ResourceManager.GetString("pickObjectSelectWalls", resourceCulture);
            }
        }

        internal static string pickPointText
        {
            get
            {
                return ResourceManager.GetString("pickPointText", resourceCulture);
            }
        }

        internal static string taskDialogWarning
        {
            get
            {
                return ResourceManager.GetString("taskDialogWarning", resourceCulture);
            }
        }

        internal static string textBehindBackLineName
        {
            get
            {
                return ResourceManager.GetString("textBehindBackLineName", resourceCulture);
            }
        }

        internal static string textBehindDashDotPatternName
        {
            get
            {
                return ResourceManager.GetString("textBehindDashDotPatternName", resourceCulture);
            }
        }

        internal static string textBehindDashPatternName
        {
            get
            {
                return ResourceManager.GetString("textBehindDashPatternName", resourceCulture);
            }
        }

        internal static string textBehindEditLinkType
        {
            get
            {
                return ResourceManager.GetString("textBehindEditLinkType", resourceCulture);
            }
        }

        internal static string textBehindExistingLineName
        {
            get
            {
                return ResourceManager.GetString("textBehindExistingLineName", resourceCulture);
            }
        }

        internal static string textBehindFrontLineName
        {
            get
            {
                return ResourceManager.GetString("textBehindFrontLineName", resourceCulture);
            }
        }

        internal static string textBehindSomeWallFacesText
        {
            get
            {
                return ResourceManager.GetString("textBehindSomeWallFacesText", resourceCulture);
            }
        }

        internal static string textBehindWallLayoutLinesName
        {
            get
            {
                return ResourceManager.GetString("textBehindWallLayoutLinesName", resourceCulture);
            }
        }

        internal static string windowProgress
        {
            get
            {
                return ResourceManager.GetString("windowProgress", resourceCulture);
            }
        }

        internal static string windowWallLayout
        {
            get
            {
                return ResourceManager.GetString("windowWallLayout", resourceCulture);
            }
        }
    }
}
