namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI.Events;

internal sealed class LinkedNode<T>
{
	public T Value;

	/// <summary>
	/// A new node forms a one-node ring that links to itself, so Next and Previous are never null.
	/// </summary>
	public LinkedNode(T value)
	{
		this.Value = value;
		this.Next = (this.Previous = this);
	}

	public LinkedNode<T> Next;

	public LinkedNode<T> Previous;
}
