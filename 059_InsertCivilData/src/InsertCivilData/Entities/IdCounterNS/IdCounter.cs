/*
 * Hands out 0, 1, 2 and so on: Get returns the value and then increments it, and Init resets it to
 * 0.
 */
namespace InsertCivilData.Entities.IdCounterNS;

internal class IdCounter : IIdCounter
{
    private int _counter;

    public IdCounter()
    {
    }

    public void Init()
    {
        _counter = 0;
    }

    public int Get()
    {
        var toRet = _counter;
        _counter++;
        return toRet;
    }
}
