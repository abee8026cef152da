internal interface IReleasable
{
    /// <summary>
    /// Releases held state.
    /// </summary>
    void Release();
}
