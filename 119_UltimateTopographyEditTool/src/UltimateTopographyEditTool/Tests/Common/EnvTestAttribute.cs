/*
 * Attribute that stores the test case numbers as a settable integer array.
 */
using System;

namespace UltimateTopographyEditTool.Tests.Common
{
    public class EnvTestAttribute : Attribute
    {
        private int[] testCases;

        public int[] TestCases
        {
            get => this.testCases;
            set => this.testCases = value;
        }
    }
}
