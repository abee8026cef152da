/*
 * Tags a module, at most once and without inheritance, with an integer build number kept in a
 * read-only field.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class BuildNumberAttribute : Attribute
{
  public readonly int BuildNumber;

  public BuildNumberAttribute(int buildNumber)
  {
    BuildNumber = buildNumber;
  }
}
