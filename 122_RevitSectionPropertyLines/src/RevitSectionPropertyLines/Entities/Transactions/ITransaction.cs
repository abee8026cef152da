using System;

namespace RevitSectionPropertyLines.Entities.Transactions
{
    public interface ITransaction : IDisposable
    {
        void Commit();
    }
}
