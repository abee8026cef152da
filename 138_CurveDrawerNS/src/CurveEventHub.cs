/*
 * Declares four events that carry lists of drawn curves, created curve elements, updated curve
 * elements and change arguments to subscribed handlers.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.SelectionProviderNS;

internal sealed class CurveEventHub : CurveEventSource
    {
        public event Action<IList<Curve>> CurvesDrawn;

        public event Action<IList<EnvCurveElement>> ElementsCreated;

        public event Action<IList<EnvCurveElement>> ElementsUpdated;

        public event Action<IList<CurvesChangedArgs>> CurvesChanged;
    }
