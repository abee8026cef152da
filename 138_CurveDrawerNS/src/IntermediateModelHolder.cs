/*
 * Model holder that wraps an IntermediateModelManager and lets subscribers listen to ModelChanged.
 */
using System;
using RevitWPFConnector.IntermediateModel.Management;

internal sealed class IntermediateModelHolder : ModelHolderBase
{
    private IntermediateModelManager _manager;
    public event Action ModelChanged;
}
