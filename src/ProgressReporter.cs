/*
 * Sets a wrapped WPF ProgressBar's Value; calls must come from the thread that owns that bar.
 */
using System.Windows.Controls;

public sealed class ProgressReporter
{
	private readonly ProgressBar _progressBar;

	internal ProgressReporter(ProgressBar progressBar)
	{
		_progressBar = progressBar;
	}

	internal void SetProgress(int value)
	{
		_progressBar.Value = value;
	}
}
