using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using MatInform;
using Xunit;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace EnvLoader.Tests
{
    public class MatInformTests
    {
        // The loader registers both messages once at start; a second registration is refused by the host.
        private static readonly Lazy<bool> Registered = new Lazy<bool>(() =>
        {
            try { ClErrorMessage.RegisterErrorMessage(); ClErrorMessage.RegisterApproximatePathMessage(); }
            catch (Autodesk.Revit.Exceptions.ArgumentException) { }
            return true;
        });

        private static FailureDefinitionId Id(string name) =>
            new FailureDefinitionId(new Guid((string)typeof(ClErrorMessage).Assembly.GetType("MatInform.Properties.Resources")
                .GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null)));

        [Fact]
        public void RegisterErrorMessages_DefinesTheErrorAndTheWarningWithDeleteAsDefault()
        {
            _ = Registered.Value;
            FailureDefinition error = Application.GetFailureDefinitionRegistry().FindFailureDefinition(Id("fdDimensions"));
            FailureDefinition warning = Application.GetFailureDefinitionRegistry().FindFailureDefinition(Id("fdSomeWalls"));

            Assert.Equal(FailureSeverity.Error, error.Severity);
            Assert.Equal(FailureResolutionType.DeleteElements, error.GetDefaultResolutionType());
            Assert.Equal("Delete walls", error.GetResolutionCaption(FailureResolutionType.DeleteElements));
            Assert.Equal(FailureSeverity.Warning, warning.Severity);
            Assert.Equal("Element constructed approximately", warning.MessageString);
        }

        [Fact]
        public void CreateMessages_OnlyTheErrorOffersToDeleteTheFailingElements()
        {
            _ = Registered.Value;
            var doc = new Document();
            var ids = new List<ElementId> { doc.AddElement(new Element()).Id };
            using (var t = new Transaction(doc, "post"))
            {
                t.Start();
                ClErrorMessage.CreateErrorMessage(doc, ids);
                ClErrorMessage.CreateApproximatePathMessage(doc, ids);
                t.Commit();
            }

            Assert.Equal(ids, doc.PostedFailures[0].GetFailingElements());
            Assert.True(doc.PostedFailures[0].HasResolutions());
            Assert.False(doc.PostedFailures[1].HasResolutions());
        }
    }
}
