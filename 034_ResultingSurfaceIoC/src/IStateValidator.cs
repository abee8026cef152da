internal interface IStateValidator
{
  bool IsValid();
}
