/*
 * Declares a disposable transaction that can be committed or rolled back.
 */
using System;

namespace CreateFilledRegionFromSurface_2018.Entities.Transactions
{
   public interface ITransaction : IDisposable
   {
      void Commit();

      void RollBack();
   }
}
