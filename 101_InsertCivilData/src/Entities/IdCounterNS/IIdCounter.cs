/*
 * Produces integer values through Get; Init prepares the counter.
 */
namespace InsertCivilData.Entities.IdCounterNS
{
    internal interface IIdCounter
    {
        void Init();
        int Get();
    }
}
