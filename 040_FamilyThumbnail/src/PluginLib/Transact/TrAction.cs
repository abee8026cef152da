namespace PluginLib.Transact
{
    /// <summary>
    /// Decides whether a transaction ends by committing or rolling back.
    /// </summary>
    public enum TrAction
    {
        //Commit transaction
        Commit = 0,

        //Rollback transaction
        RollBack = 1
    }
}
