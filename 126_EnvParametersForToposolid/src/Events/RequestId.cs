namespace EnvParametersForToposolid.Events
{
    /// <summary>
    /// What a request to the toposolid parameters handler asks for; its callers name only the
    /// empty request (as None and as none).
    /// </summary>
    public enum RequestId
    {
        None = 0,
        none = None
    }
}
