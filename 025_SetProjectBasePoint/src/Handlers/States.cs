namespace SetProjectBasePoint.Handlers
{
    /// <summary>
    /// Names of the window states that other classes compare CurrentState with.
    /// </summary>
    public static class States
    {
        /// <summary>The state in which the elevation typed in the window is the one to set.</summary>
        public const RequestId SetElevation = RequestId.HandlerSpecifyState;
    }
}
