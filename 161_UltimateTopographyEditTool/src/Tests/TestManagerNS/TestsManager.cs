/*
 * Finds each type in the executing assembly marked with EnvTestAttribute, builds one instance per
 * test case the attribute lists, runs them inside one Revit transaction group and passes the
 * results to the results view. InitVariables must run first, because test construction uses the
 * stored UIApplication and the group uses the stored document. Each test is prepared, run and
 * disposed in turn, and an exception becomes a failed result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Tests.Common;
using UltimateTopographyEditTool.Tests.ResultsViewNS;

namespace UltimateTopographyEditTool.Tests.TestManagerNS
{
    internal class TestsManager : ITestManager
    {
        private readonly IResultsView _resultsView;
        private UIApplication _uiApp;
        private Document _doc;

        public TestsManager(IResultsView resultsView)
        {
            _resultsView = resultsView;
        }

        public void Run(UIApplication uiApplication)
        {
            InitVariables(uiApplication);

            var tests = GetTestsFromAssembly();
            var results = RunAllTests(tests);

            ShowResults(results);
        }

        private void InitVariables(UIApplication uiApp)
        {
            _uiApp = uiApp;
            // With no document open, ActiveUIDocument is null and this line throws.
            _doc = uiApp.ActiveUIDocument.Document;
        }

        private void ShowResults(IEnumerable<TestResult> results)
        {
            _resultsView.Show(results);
        }

        private IEnumerable<TestResult> RunAllTests(IEnumerable<EnvTest> tests)
        {
            using (var tg = new TransactionGroup(_doc))
            {
                tg.Start("Выполение тестов");

                var results = new List<TestResult>();

                foreach (var test in tests)
                {
                    var result = RunTest(test);

                    results.Add(result);
                }

                // Assimilate merges the transactions the tests committed into a single undo entry.
                tg.Assimilate();
                return results;
            }
        }

        private TestResult RunTest(EnvTest test)
        {
            try
            {
                // The test is disposed after Run returns or throws, before the catch builds a
                // failed result.
                using (test)
                {
                    test.Prepare();
                    return test.Run();
                }
            }
            catch (Exception ex)
            {
                // A failure in Prepare or Run becomes a failed result carrying the exception
                // message, so one test cannot stop the rest.
                return new TestResult(ex.Message, TestStatus.NotSucceed)
                {
                    Name = test.Name
                };
            }
        }

        private IEnumerable<EnvTest> GetTestsFromAssembly()
        {
            // ToList forces the lazy SelectMany, so every test object is built here, before the
            // transaction group starts.
            var tests = Assembly.GetExecutingAssembly().GetTypes()
                .Where(x => x.GetCustomAttributes(typeof(EnvTestAttribute), false).Length > 0)
                .Where(x => x != null)
                .Where(x => x.FullName != null)
                .SelectMany(CreateTestInstancesFromType)
                .Where(x => x != null)
                .ToList();

            return tests;
        }

        private IEnumerable<EnvTest> CreateTestInstancesFromType(Type type)
        {
            var classAttr = type.GetCustomAttributes(typeof(EnvTestAttribute), false)
                .FirstOrDefault() as EnvTestAttribute;

            if (classAttr == null)
            {
                yield break;
            }

            var testCases = classAttr.TestCases;

            foreach (var testCase in testCases)
            {
                // Each test type needs a constructor taking a UIApplication and one test case, or
                // CreateInstance throws; an attribute listing three cases gives three instances.
                if (Activator.CreateInstance(type, _uiApp, testCase) is EnvTest test)
                {
                    yield return test;
                }
            }
        }
    }
}
