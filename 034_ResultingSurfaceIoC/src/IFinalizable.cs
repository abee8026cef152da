internal interface IFinalizable
{
  void Finish();
}
