/*
 * Wraps a transaction that is committed or rolled back, then disposed.
 */
using System;

namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    public interface ITransaction : IDisposable
    {
        void Commit();
        void RollBack();
    }
}
