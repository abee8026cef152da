internal interface IEnableState
{
    bool IsEnabled();
}
