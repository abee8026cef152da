internal sealed partial class DefaultProvider : IMessageSink
{
}
