/// <summary>
/// Contracts for record state that reports readiness, yields a value and resets, for its providers,
/// and for refreshable objects.
/// </summary>
internal interface IRecordState
{
    bool IsReady();

    object GetValue();

    void Reset();
}

internal interface IStateProvider
{
    IRecordState GetState();
}

internal interface IRefreshable
{
    void Refresh();
}

internal interface ITypedStateProvider<T> : IStateProvider
{
    new IValueProvider<T> GetState();
}
