using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Transactions;
using CurveDrawerNS.Entities.CurveElementManager;
using System.IO.Compression;
using MeshSegmentation;
using Autodesk.GenericToolkit;
using Autodesk.MeshProcessing;
using Autodesk.Revit.DB.Structure;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using System.Windows;
using Point = Autodesk.Revit.DB.Point;
using CurveDrawerNS.Extensions.SystemNumerics;
using CurveDrawerNS.Entities.Extensions;
using CurveDrawerNS.Extensions.RevitStyled;
using System.Collections.Concurrent;
using CurveDrawerNS.DataManagers;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Creation;
using CurveDrawerNS.Entities.ExternalEventManager;
using Autodesk.Windows;
using System.Runtime.ConstrainedExecution;
using static Autodesk.Revit.DB.SpecTypeId;
using System.Collections.Immutable;
using CurveDrawerNS.Implementations.ExternalEventHandler;

namespace CurveDrawerNS.TestExternalCommandsNS
{
    /// <summary>
    /// A test command with manual transactions; any model change must open its own transaction.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class SimpleTestExternalCommand : IExternalCommand
    {
        public SimpleTestExternalCommand() 
        {
           
        }
    }
}
