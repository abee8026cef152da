/*
 * Disposable transaction wrapper with commit and rollback; the facade commits it explicitly inside
 * a using block.
 */
using System;

namespace FilledRegionMy.Entities.Transactions
{
    public interface ITransaction : IDisposable
    {
        void Commit();

        void RollBack();
    }
}
