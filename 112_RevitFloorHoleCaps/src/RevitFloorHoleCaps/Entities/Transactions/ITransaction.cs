using System;

namespace RevitFloorHoleCaps.Entities.Transactions
{
    /// <summary>
    /// A started transaction, sub-transaction or group.
    /// </summary>
    public interface ITransaction : IDisposable
    {
        void Commit();

        void RollBack();
    }
}
