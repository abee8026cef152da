using System;

namespace RevitLegendGenerator.Entities.Transactions
{
    public interface ITransaction : IDisposable
    {
        void Commit();

        void RollBack();
    }
}
