/*
 * Attribute allowed once per module that carries a single integer value.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleVersionAttribute : Attribute
{
	public readonly int Value;
	
	public ModuleVersionAttribute(int value)
	{
		Value = value;
	}
}
