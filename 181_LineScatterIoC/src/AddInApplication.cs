using System;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed partial class AddInApplication : IDocumentProcessor
{
	private Guid _primaryGuid = new Guid("00000000-0000-0000-0000-000000000001");
	private Guid _secondaryGuid = new Guid("00000000-0000-0000-0000-000000000002");
}

internal static class AddInGuids
{
	public static Guid addInGuid = new Guid("00000000-0000-0000-0000-000000000003");
}
