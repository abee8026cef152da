internal sealed class DefaultTopoTool : IDataCopierFactory
{

    public DefaultTopoTool()
    {
    }
}
