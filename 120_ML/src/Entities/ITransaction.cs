using System;
namespace ML.Entities;

/// <summary>
///     Wrapper interface of transaction. So we can mock it, and have universal transaction with use statement
/// </summary>
public interface ITransaction : IDisposable
{
    /// <summary>
    /// A transaction from StartTransaction is rolled back if disposed without Commit.
    /// </summary>
    void Commit();
    void RollBack();
}
