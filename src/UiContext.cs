/*
 * Records the UI thread's task scheduler and synchronization context once, so background work can
 * later return to that thread. Capture must run first on the UI thread. Later calls return early,
 * and the getters return null until it has run.
 */
using System.Threading;
using System.Threading.Tasks;

public sealed class UiContext
{
	static TaskScheduler m_uiThreadTaskScheduler = null;
	static SynchronizationContext m_uiThreadSynchronizationContext = null;

	public UiContext() { }

	public static TaskScheduler GetTaskScheduler()
	{
		return m_uiThreadTaskScheduler;
	}

	private static void SetTaskScheduler(TaskScheduler value)
	{
		m_uiThreadTaskScheduler = value;
	}

	public static SynchronizationContext GetSyncContext()
	{
		return m_uiThreadSynchronizationContext;
	}

	private static void SetSyncContext(SynchronizationContext value)
	{
		m_uiThreadSynchronizationContext = value;
	}

	public static void Capture()
	{
		if (GetTaskScheduler() != null)
		{
			return;
		}

		SetTaskScheduler(TaskScheduler.FromCurrentSynchronizationContext());
		SetSyncContext(SynchronizationContext.Current);
	}
}
