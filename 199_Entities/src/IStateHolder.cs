internal interface IStateHolder
{
    /// <summary>
    /// Gets and sets the shared schedule state.
    /// </summary>
    ScheduleState GetState();

    void SetState(ScheduleState state);
}
