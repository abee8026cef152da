namespace PasteCurb.Entities.CurbCreationWindowNS.CurbCreationWindowEventNS
{
    public interface ICurbCreationWindowEvent
    {
        void Init();

        void Raise();
    }
}
