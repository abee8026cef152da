internal interface IRunnerFactory
{
  IExcavationRunner CreateRunner(ExcavationOptions options);
}
