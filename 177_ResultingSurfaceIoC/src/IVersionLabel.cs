internal interface IVersionLabel
{
    string GetLabel();
}
