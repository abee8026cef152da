/*
 * Holds one test outcome: a message, a status, and an optional name. The constructor derives a
 * display brush and a label from the status once. Both succeed factories use the same resolved
 * message.
 */
using UltimateTopographyEditTool.GlobalNS;
using System.Windows.Media;
using UltimateTopographyEditTool.Tests.Common;

namespace UltimateTopographyEditTool.Tests.Common
{
    public class TestResult
    {
        /// <summary>
        /// 错误信息
        /// </summary>
        private readonly string message;

        /// <summary>
        /// 结果
        /// </summary>
        private readonly TestStatus testStatus;

        private string name;

        private readonly SolidColorBrush textForeground;

        private readonly string status;
        /// <summary>
        /// Brush and label are computed here from the readonly status, so they cannot drift from it
        /// later.
        /// </summary>
        public TestResult(string message, TestStatus testStatus)
        {
            this.message = message;
            this.testStatus = testStatus;
            this.textForeground = TestStatusExtensions.ToBrush(this.TestStatus);
            this.status = TestStatusExtensions.ToLabel(this.TestStatus);
        }

        public string Message => this.message;

        public TestStatus TestStatus => this.testStatus;

        /// <summary>
        /// Name is the only field that can change after construction; GetSucceed(name) fills it
        /// through an object initializer.
        /// </summary>
        public string Name
        {
            get => this.name;
            set => this.name = value;
        }

        public SolidColorBrush TextForeground => this.textForeground;

        public string Status => this.status;

        public static TestResult GetSucceed()
        {
            return new TestResult(StringResolver.Lookup2(-1193634688), TestStatus.Succeed);
        }

        public static TestResult GetSucceed(string name)
        {
            return new TestResult(StringResolver.Lookup2(-1193634688), TestStatus.Succeed)
            {
                Name = name
            };
        }
    }
}
