/*
 * Implements IConnectorPreviewHost and holds an intermediate model manager and an update callback.
 */
using System;
using RevitWPFConnector.IntermediateModel.Management;

internal sealed class IntermediateModelHost: IConnectorPreviewHost
{
	private IntermediateModelManager _intermediateModelManager;

	private Action _onUpdated;
}
