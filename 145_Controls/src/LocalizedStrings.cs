/*
 * Maps interface text keys to the English wording shown by the topography tool: window titles,
 * button and label captions, pick-and-select prompts, transaction names and message-box texts. The
 * whole table lives in one dictionary field built by a collection initializer, so it is filled
 * when an instance is constructed and needs no setup call first. Apart from the field declarations
 * and an empty constructor, the class adds no members of its own in the code shown. It declares
 * ITextResolver as its interface.
 */
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using MultiLangKey = UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS.MultiLangKey;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Holds one MultiLangKey-to-string table per instance. Any text reaching the user through this
/// class comes from the literal values below, so changing a caption means editing its entry here
/// rather than the key.
/// </summary>
internal sealed class LocalizedStrings : ITextResolver
{
    private MultiLan _MultiLan;

    /// <summary>
    /// The initializer calls Add once per entry, so every key may appear only once: a repeated key
    /// throws an ArgumentException as soon as the class is constructed, before the constructor body
    /// runs. Texts, by contrast, may repeat freely across keys. "Elevation", for example, is stored
    /// under LbHeightOffset, LbElevation and LbPointElevation, and "Simplify" is stored under
    /// LbSimplify and BtnSimplify. So rewording one caption does not change the others. Values are
    /// kept exactly as written, including trailing spaces and colons such as "Count: " and "Chain
    /// ". Escaped \" sequences show as literal double quotes around command names.
    /// </summary>
    private Dictionary<MultiLangKey, string> _MultilangDict = new()
    {
        { MultiLangKey.TitleMainWindow                     ,"UltimateTopoTool"      },  
        { MultiLangKey.BtnPlacePoint                       ,"Place point"           },  
        { MultiLangKey.BtnAddLine                          ,"Add line"              },  
        { MultiLangKey.BtnFromEdge                         ,"From edge"             },  
        { MultiLangKey.BtnPickFace                         ,"Pick face"             },  
        { MultiLangKey.BtnInsertMidPoints                  ,"Insert Border Height Points" },
        { MultiLangKey.BtnSlopePath                        ,"Slope path"            },  
        { MultiLangKey.BtnCancel                           ,"Cancel"                },  
        { MultiLangKey.BtnFinish                           ,"Finish"                },  
        { MultiLangKey.BtnInsertPoints                     ,"Insert Height Points"               },  
        { MultiLangKey.LbAccuracy                          ,"Accuracy"              },              
        { MultiLangKey.RbWholeFace                         ,"Whole Face"            },      
        { MultiLangKey.RbSpecifyMesh                       ,"Surface Faceting"      },
        { MultiLangKey.LbHeightOffset                      ,"Elevation"             },     
        { MultiLangKey.BtnAddLines                         ,"Add line(s)"            },      
        { MultiLangKey.LbCadSource                         ,"CAD Source"            },
        { MultiLangKey.LbSelectCadSource                   ,"select CAD source"     },
        { MultiLangKey.LbLinesSelected                     ,"Line(s) selected:"     },   
        { MultiLangKey.LbPoints                            ,"Points"                },
        { MultiLangKey.RbSmartPoint                        ,"Smart point"           },
        { MultiLangKey.RbCustomSettings                    ,"Accuracy"        },  
        { MultiLangKey.LbDensity                           ,"Density:"              },
        { MultiLangKey.LbArc                               ,"Arc :"                 }, 
        { MultiLangKey.LbPointsOnBoundary                  ,"Points on Boundary"    },
        { MultiLangKey.LbGetConnectedPoints                ,"Get connected points"  }, 
        { MultiLangKey.LbElevation                         ,"Elevation"             }, 
        { MultiLangKey.LbChangeElevation                   ,"Into"                  }, 
        { MultiLangKey.LbPointsSelected                    ,"Point(s) selected:"    },
        { MultiLangKey.BtnInterpolate                      ,"Interpolate"           }, 
        { MultiLangKey.ChkMultiple                         ,"Inverse distance weighting"               },             
        { MultiLangKey.LbVerticalAlign                     ,"Into:"                 },             
        { MultiLangKey.RbElevation                         ,"Elevation:"            },     
        { MultiLangKey.RbSlope                             ,"Slope"                 },         
        { MultiLangKey.LbStart                             ,"Start"                 }, 
        { MultiLangKey.LbEnd                               ,"End"                   },            
        { MultiLangKey.LbSlope                             ,"Slope:"                },  
        { MultiLangKey.RbWholeEdge                         ,"Whole edge"            },    
        { MultiLangKey.RbOnePoint                          ,"Only one point"        },                  
        { MultiLangKey.ChkChain                            ,"Chain  "
        },    
        { MultiLangKey.ChkContours                         ,"Contours"              },          
        { MultiLangKey.BtnCheckAll                         ,"Check All"             }, 
        { MultiLangKey.BtnCheckNone                        ,"Check None"            },  
        { MultiLangKey.BtnInvert                           ,"Invert"                },        
        { MultiLangKey.BtnOk                               ,"Ok"                    },        
        { MultiLangKey.MsgTopoLessThanThreePoints           ,"Less than three points (no topography created)"                     },        
        { MultiLangKey.MsgOutsideRevitBoundaries            ,"Points outside of Revits boundaries"                           },        
        { MultiLangKey.MsgPointNotInTopoBoundary            ,"Point not in topography boundary"     },        
        { MultiLangKey.BtnPointNotInTopoBoundary            ,"Point not in topography boundary" },        
        { MultiLangKey.TransactionCaption                   ,"Topography grid lines conversion"  },        
        { MultiLangKey.GroupBoundaryPoints                  ,"Boundary Points"  },        
        { MultiLangKey.GroupInternalPoints                  ,"Internal Points" },                                      
        { MultiLangKey.SlCadImport                          ,"CAD Import"       },        
        { MultiLangKey.TxbThereAreNoCadImport               ,"There are no CAD imports in the project."},        
        { MultiLangKey.TxbInsertHighlightPoints             ,"Insert highlight Height Points"              },        
        { MultiLangKey.SlFirstTopoSurfPoint                 ,"Pick first start Border Height Point on the Topography"},        
        { MultiLangKey.SlSecondTopoSurfPoint                ,"Pick second start Border Height Point on the Topography"},        
        { MultiLangKey.SlSelectFaceOrTopo                  ,"Select wall, floor or roof face, or a topography surface." },  
        { MultiLangKey.SlClickToAddPoint                    ,"Click to add a Height Point"  },        
        { MultiLangKey.SlSecondBorderTopoSurfPoint          ,"Pick second Border Height Point on the Topography"            },        
        { MultiLangKey.SlFirstBorderTopoSurfPoint           ,"Pick first Border Height Point on the Topography"              },        
        { MultiLangKey.SlSelectFace                         ,"Select wall, floor or roof face."                     },        
        { MultiLangKey.SlFirstPoint                         ,"First point"          },        
        { MultiLangKey.SlSecondPoint                        ,"Second point"         },        
        { MultiLangKey.SlTopographySurfPoints               ,"Points from a Topography" }, 
        { MultiLangKey.SlSpecifyPoint                        ,"Pick the position of the Height Point with the left mouse button" }, 
        { MultiLangKey.DstBetweenPoints                      ,"The distance between the pair of selected points is less than the value of the accuracy. You will obtain a faceted topography." },
        { MultiLangKey.DivideLineIntoSegments               ,"Divide line into segments of" },

        { MultiLangKey.LbApplySelectionRegion               ,"Compensate Area"                 },
        { MultiLangKey.LbDrawSelectionRegion                ,"Pick Points or Draw line"               },
        { MultiLangKey.LbVaries                             ,"Varies"                  },
        { MultiLangKey.TxbThereAreNoSuitableElementsInsideCad ,"There are no suitable elements on the selected Layer of "   },
        { MultiLangKey.GroupInternalOrigin                  ,"Internal Origin"            },
        { MultiLangKey.GroupProjectBasePoint                 ,"Project Base Point"        },
        { MultiLangKey.GroupRelativeSurface                 ,"Relative Surface"            },
        { MultiLangKey.GroupSurveyPoint                      ,"Survey Point"             },

        { MultiLangKey.BtnMatchReferenceSurface            ,"Match Reference Surface"            },
        { MultiLangKey.LbDrawSplitLine                     ,"Draw Split line"               },
        { MultiLangKey.LbSimplify                           ,"Simplify"                        },
        { MultiLangKey.SwitchToposurface                    ,"Topography"                        },
        { MultiLangKey.SwitchToposolid                      ,"Toposolid"             },
        { MultiLangKey.BtnMainProperties                    ,"Properties"                },
        { MultiLangKey.BtnEditSketch                        ,"Edit Sketch"             },
        { MultiLangKey.BtnResetSketch                       ,"Reset Sketch"             },
        { MultiLangKey.LbCategory                           ,"Category"             },
        { MultiLangKey.LbCount                              ,"Count"                  },
        { MultiLangKey.BtnApply                             ,"Apply"                  },
        { MultiLangKey.LbTotalSelectedItems                 ,"Count: "                  },
        { MultiLangKey.LbGetFromCadSymbol                   ,"Boundary Points"                  },
        { MultiLangKey.ChkInsertAsSplitLines                 ,"Insert as Split Lines"                  },
        { MultiLangKey.LbPointElevation                     ,"Elevation"                  },
        { MultiLangKey.RbReplaceAllPoints                    ,"Replace All Points"                  },
        { MultiLangKey.RbCombineWithExistingRefSurface      ,"Combine with Existing Reference Surface"                  },
        { MultiLangKey.LbPointsInSelectedRefSurface          ,"Points in selected Reference Surface: "                  },
        { MultiLangKey.BtnSimplify                           ,"Simplify"                  },
        { MultiLangKey.LbInternalPointsDefineTopoElement     ,"Internal points define topo element"                  },
        { MultiLangKey.LbPointsToKeep                         ,"Points to keep"                  },
        { MultiLangKey.LbSimplifiedTopoElementWillUseApproximately ,"Simplified topo element will use approximately"                  },
        { MultiLangKey.LbInsertSplitLines                     ,"Insert split lines"                  },
        { MultiLangKey.LbAlongSurface                         ,"Along surface"                  },   
        { MultiLangKey.LbAbsolute                           ,"Absolute"                  },
        { MultiLangKey.LbOffsetFromSurface                 ,"Offset from surface"                  },
        { MultiLangKey.LbElevationBase                     ,"Elevation base"                  },         
        { MultiLangKey.LbSelectTheToolYouNeed              ,"Select the tool you need :"                  },      
        { MultiLangKey.BtnEditType                 ,"Edit type"                  },
        { MultiLangKey.LbConstraints               ,"Constraints"                  },
        { MultiLangKey.LbLevel                     ,"Level"                  },
        { MultiLangKey.LbHeightOffsetFromLevel     ,"Height offset from level"                  },
        { MultiLangKey.LbSlabShapeEdit             ,"Structural"                  },
        { MultiLangKey.LbCurvedEdgeCondition       ,"Curved edge condition"                  },
        { MultiLangKey.LbIdentityData              ,"Identity data"                  },
        { MultiLangKey.LbComments                  ,"Comments"                  },
        { MultiLangKey.LbMark                      ,"Mark"                  },
        { MultiLangKey.LbPhasing                   ,"Phasing"                  },
        { MultiLangKey.LbPhaseCreated              ,"Phase created"                  },
        { MultiLangKey.LbPhaseDemolished           ,"Phase demolished"                  },
        { MultiLangKey.MainTransactionName         ,"Create Split Region (Main)"                  },
        { MultiLangKey.GroupSplitLines             ,"Split Lines"                  },
        { MultiLangKey.MainMsgModifyOrCreateNewToposolid ,"Conversion requested"                  },
        { MultiLangKey.ModifyMsgModifyOrCreateNewToposolid,"Modify Element"                  },
        { MultiLangKey.CreateMsgModifyOrCreateNewToposolid,"Create New Toposolid"                  },
        { MultiLangKey.TxbInsertPreliminarySplitLines    ,"Insert preliminary split lines."                  }, 
        { MultiLangKey.MsgInPlaceVoidCuts ,"In-Place elements will cut model elements for which they have void cuts defined. Configure void cut parameters in element type properties."                  },
        { MultiLangKey.MsgPublicPointsAligner ,"You can launch separate alignment of \"Points And Project Base Point\" with the current Revit "                  },
        { MultiLangKey.BtnMsgPublicPointsAligner ,"tool or function - to access the command right now."                   },
        { MultiLangKey.MsgCanNotRebuildOpenings ,"Can't rebuild openings. Use the \"Place an Opening\" tool instead."                  },
        { MultiLangKey.BtnMsgCanNotRebuildOpenings ,"Do you want to use the \"Place an Opening\" command?"                  },
        { MultiLangKey.MsgCreasesWillBeDeleted ,"Changing internal points will delete creases. Change internal points anyway?"                  },
        { MultiLangKey.BtnMsgCreasesWillBeDeleted ,"Do you want to create a new element instead?"                  },
        { MultiLangKey.MsgCreationFailed ,"Creation of the toposolid failed. Would you like to create a floor instead?"},
        { MultiLangKey.MsgMatchReferenceSurfaceExtrapolation ,"Extrapolation is disabled. Missing points will be added in reference surface. Enable extrapolation?" },
        { MultiLangKey.BtnMsgMatchReferenceSurfaceExtrapolation ,"Set Height Points to match reference toposolid." },
        { MultiLangKey.MsgTopoToolsExtrapolatePoints ,"Extrapolation is disabled. Would you like to turn it on and continue?" },
        { MultiLangKey.AutomaticallyChangeTopoToolsExtrapolatePoints ,"Automatically turn on extrapolation" },
        { MultiLangKey.ExtrapolateReferenceTopoToolsExtrapolatePoints ,"Extrapolate reference toposolid" },
        { MultiLangKey.ExtrapolateSlopesTopoToolsExtrapolatePoints ,"Extrapolate slopes of toposolid sketch" },
        { MultiLangKey.ContinueEditingTopoToolsExtrapolatePoints ,"Continue editing topo" },

        { MultiLangKey.MsgAttemptToModifyToposolidSketch ,"Extrapolation failed because the toposolid edge contains a special arc/curve (e.g. eight curve, spline, NURBS curve, hyperbola or ellipse) or you are trying to extrapolate a first or second point of the selected region." },
        { MultiLangKey.BtnMsgAttemptToModifyToposolidSketch ,"Try manually changing the slopes of poorly sketched toposolid or adding new points to toposolid reference surface." },
        { MultiLangKey.MsgToposolidNoPointsInReferenceSurface ,"The toposolid or reference surface does not contain any points" },
        { MultiLangKey.MsgTopographyNoPointsInReferenceSurface ,"The topography or reference surface does not contain any points" },
        { MultiLangKey.MsgNotValidSketchCurves ,"None of the applied sketch Lines are valid" },
        { MultiLangKey.BtnMsgNotValidSketchCurves ,"Please ensure the selected lines are not horizontal, slanted, or curved. Boundary lines must be straight and vertical." },
        { MultiLangKey.MsgFailedToConvert ,"Hole creation on selected top face failed. Please try with different profile or top face."},
        { MultiLangKey.MsgRebuildSketch ,"Would you like to rebuild the sketch?" },
        { MultiLangKey.RebuildMsgRebuildSketch ,"Rebuild" },
        { MultiLangKey.ExcludeMsgRebuildSketch ,"Exclude" },
        { MultiLangKey.MsgSlabShapeEditorFailed,"Failed to modify slab shape! Did you modify the shape before? Modified slabs may be distorted/deformed. For questions, contact support@vendor.example." },
        { MultiLangKey.MsgTheOperationWasCancelled ,"The operation was cancelled."                  },
        { MultiLangKey.MsgCantCreateOverlappingSplitLines ,"Can't create overlapping Split Lines"                  },
        { MultiLangKey.MsgToposolidNewPointsWillBeAdded ,"You changed boundaries of the Toposolid and new Height Points will be added:"},
        { MultiLangKey.MsgThereIsNotEnoughDataToCreateElement ,"There is not enough data to create the elements"},
        { MultiLangKey.SlSelectElements ,"Select Revit toposurfaces or cad layers all elements should be Shape Edited"},
        { MultiLangKey.TransNameMatchReferenceSurface,"Match Reference Surface" },
        { MultiLangKey.LbMatchRefSurface                     ,"Match Reference Surface"   },
        { MultiLangKey.LbSelectReference ,"Select Reference Surface:"                  },
        { MultiLangKey.RbCombinePoints ,"Combine points"                  },
        { MultiLangKey.SlSelectReferenceToposolid,"Select Reference Toposolid"},
        { MultiLangKey.TxtConformToCurve,"Snap to Boundaries"},
        { MultiLangKey.TxtProjectToSide,"Project to SideView"},
        { MultiLangKey.MsgInvalidOrderOfPhases,"Invalid order of construction and demolition phases. Please set a different phase for demolition then for construction. Contact support@vendor.example for further help."},
        { MultiLangKey.TxtSeriousErrorOccurred,"Serious error occurred. Contact support@vendor.example for further help."},
        { MultiLangKey.TxtProgress,"Processed items"},
        { MultiLangKey.BtnAddPointsImportList,"Transfer points from revit-link/CAD"},
        { MultiLangKey.ChkColorAnalysis,"Color analysis"},
        { MultiLangKey.LbColorAnalysisScheme,"Color scheme"},
        { MultiLangKey.TltElevationAnalysis,"Elevation analysis"},
        { MultiLangKey.TltSlopeAnalysis,"Slope analysis"},
        { MultiLangKey.MsgDoNotModifyElementInGroup,"Selection of element that is inside a group. If this group is reused and you want to add height points to all different instances, please use ungrouped element"},
        { MultiLangKey.SpecifySurfaceStartLabel               ,"Specify New Surface Start:"   },
        { MultiLangKey.ApplySurfaceStartLabel                     ,"Apply Points to Existing Surface"   },
    };

    /// <summary>
    /// The body is empty because both fields use initializers, which C# runs before the constructor
    /// body. A newly created instance therefore already holds the full dictionary, and each
    /// instance builds and keeps its own separate copy of the table.
    /// </summary>
    public LocalizedStrings() { }
}
