internal interface ICacheReset
{
    /// <summary>
    /// Clears the cached state.
    /// </summary>
    void ClearCache();
}
