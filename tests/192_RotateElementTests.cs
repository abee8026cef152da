using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RotateElement.Commands;
using RotateElement.Common;
using RotateElement.Common.States;
using Xunit;

namespace EnvLoader.Tests
{
    // 192: the rotate command turns the picked family instances about a vertical axis; its window asks the
    // handler for each step (rotate, undo, accept ...), and the handler runs the session in one transaction group.
    public class RotateElementTests
    {
        private static FamilyInstance Instance(Document doc, XYZ at, FamilyPlacementType placement = FamilyPlacementType.OneLevelBased, bool editable = true, bool inPlace = false)
        {
            var model = doc.Settings.Categories.get_Item(BuiltInCategory.OST_GenericModel);
            var family = doc.AddElement(new Family { Name = "Tree", FamilyPlacementType = placement, IsEditable = editable, IsInPlace = inPlace });
            var symbol = doc.AddElement(new FamilySymbol { Family = family, Name = "Oak", Category = model });
            return doc.AddElement(new FamilyInstance { Symbol = symbol, Category = model, Location = new LocationPoint(at) });
        }

        // The window is WPF, which Mono lacks: the view model is made without it, with what the window would hand it.
        private static RotateElementViewModel ViewModel(double angle, params FamilyInstance[] instances)
        {
            var model = (RotateElementViewModel)FormatterServices.GetUninitializedObject(typeof(RotateElementViewModel));
            model.States = new StatesManager(null);
            model.States.ElementRotations = instances.Select(i => new ElementRotation(i)).ToList();
            model.SelectionFilter = new RotateElement.Common.ElementSelectionFilter();
            model.RotationAngle = angle;
            return model;
        }

        // The handler takes the step, then picks until the window asks for the next one: once the step is done, the
        // user presses Finish (the window sets Accept).
        private static void Run(RotateElementHandler handler, Document doc, RotationAction step, Func<bool> done)
        {
            RotateElementHandler.CurrentStep = step;
            var session = new Thread(() => handler.Execute(new UIApplication(doc.Application))) { IsBackground = true };
            session.Start();
            Assert.True(SpinWait.SpinUntil(() => done() && RotateElementHandler.CurrentStep == RotationAction.Pick, TimeSpan.FromSeconds(30)), "the step was not taken");
            RotateElementHandler.CurrentStep = RotationAction.Accept;
            Assert.True(session.Join(TimeSpan.FromSeconds(30)), "the session did not end");
        }

        [Fact]
        public void Command_StopsAtTheLicenceRefusal_AndStaysFreeForTheNextRun()
        {
            var doc = new Document();
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            string message = string.Empty;
            Assert.Throws<UnauthorizedAccessException>(() => ((IExternalCommand)new RotateElementCommand()).Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            Assert.False(RotateElementCommand.IsStarted);
        }

        [Fact]
        public void Session_TurnsThePickedInstanceAboutItsInsertionPoint_AndUndoTurnsItBack()
        {
            var doc = new Document();
            var tree = Instance(doc, new XYZ(5, 5, 3));
            new UIDocument(doc).Selection.SetElementIds(new List<ElementId> { tree.Id });
            var model = ViewModel(Math.PI / 2, tree);
            var handler = new RotateElementHandler(doc, model);

            Run(handler, doc, RotationAction.Rotate, () => model.States.UndoStates.Count == 1);
            var at = (LocationPoint)tree.Location;
            Assert.True(at.Point.IsAlmostEqualTo(new XYZ(5, 5, 3)));
            Assert.Equal(Math.PI / 2, at.Rotation, 6);
            Assert.Equal(Math.PI / 2, model.States.UndoStates.Single().ElementRotations.Single().Angle, 6);

            model.States.Undo();
            Assert.Equal(RotationAction.Undo, RotateElementHandler.CurrentStep);
            Run(handler, doc, RotationAction.Undo, () => Math.Abs(((LocationPoint)tree.Location).Rotation) < 1e-9);
            Assert.True(((LocationPoint)tree.Location).Point.IsAlmostEqualTo(new XYZ(5, 5, 3)));
            Assert.Empty(model.States.UndoStates);
        }

        [Fact]
        public void OnlyEditableOrInPlaceFamiliesPlacedOnOneLevelTurn()
        {
            var doc = new Document();
            var filter = new RotateElement.Common.ElementSelectionFilter();
            Assert.True(filter.AllowElement(Instance(doc, XYZ.Zero)));
            Assert.False(filter.AllowElement(Instance(doc, XYZ.Zero, FamilyPlacementType.OneLevelBasedHosted)));
            Assert.False(filter.AllowElement(Instance(doc, XYZ.Zero, editable: false)));
            Assert.True(filter.AllowElement(Instance(doc, XYZ.Zero, editable: false, inPlace: true)));
            Assert.False(filter.AllowElement(doc.AddElement(new Wall())));
        }

        [Fact]
        public void ANewStepDropsTheStepsUndoneBefore()
        {
            var states = new StatesManager(null);
            states.Add(new RotationState("first"));
            states.Add(new RotationState("second"));
            states.Undo();
            Assert.Equal("second", states.RedoStates.Single().StateName);
            states.Add(new RotationState("third"));
            Assert.Empty(states.RedoStates);
            Assert.Equal(new[] { "third", "first" }, states.UndoStates.Select(s => s.StateName));
        }
    }
}
