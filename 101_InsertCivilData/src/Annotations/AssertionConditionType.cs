/*
 * Four conditions an assertion can test: true, false, null or non-null.
 */
namespace InsertCivilData.Annotations
{
    public enum AssertionConditionType
    {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3
    }
}
