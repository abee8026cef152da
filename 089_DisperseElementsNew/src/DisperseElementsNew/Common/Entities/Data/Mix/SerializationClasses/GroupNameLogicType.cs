/*
 * Values 0–3 pairing Finish or Core with Top or Bot.
 */
namespace DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses
{
    public enum GroupNameLogicType
    {
        FinishTop = 0,
        FinishBot = 1,
        CoreTop = 2,
        CoreBot = 3
    }
}
