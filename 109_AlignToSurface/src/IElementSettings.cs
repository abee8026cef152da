/// <summary>
/// Contract the container maps to one shared SelectionViewModelFactory: it takes a
/// SelectionViewModel state, returns an offset and accepts a name.
/// </summary>
internal interface IElementSettings
{
    void SetState(SelectionViewModel state);
    double GetOffset();
    void SetName(string name);
}
