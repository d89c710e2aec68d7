/// <summary>
/// Extends IRefreshable and IRecordState with a GetValue method that returns a T.
/// </summary>
internal interface IValueProvider<T> : IRefreshable, IRecordState
{
    T GetValue();
}
