/*
 * Maps nested work onto a 0 to 100 scale. The total is cut into equal shares, one per top-level
 * step. Each step runs as startSubProcess, any number of reportProgress calls, then endSubProcess.
 * startSubProcess must come first, because it sets the sub-step count that reportProgress divides
 * by.
 */
using System;
using SELTANIA.Vision.Progress.core;
namespace SELTANIA.Vision.Progress.core
{
	/// <summary>
	/// Class that publishes progress messages to a listener
	/// </summary>
	public class ProgressMonitor
	{
		private IProgressListener listener;
		private DateTime lastReport;
		private int numberOfSteps = 0;
		private double percentStep = 0.0;
		private double currentPercent = 0.0;
		private int currentStep = 0;
		private int numberofStepsSubprocess = 0;
		/// <summary>
		/// Create a progress monitor </summary>
		/// <param name="l"> listener </param>
		/// <param name="steps"> number of steps </param>
		public ProgressMonitor(IProgressListener l, double steps)
		{
			listener = l;
			percentStep = 100.0 / steps;
			numberOfSteps = (int) steps;
			currentStep = 0;
			currentPercent = 0.0;
		}
		public void startSubProcess(int steps)
		{
			currentStep++;
			numberofStepsSubprocess = steps;
			if (listener != null)
				listener.onProgress(currentPercent, "");
			lastReport = DateTime.Now;
		}
		/// <summary>
		/// With 4 steps each share is 25, so at 5 of 10 sub-steps in the second step this gives 25
		/// + 12.5 = 37.5. The value is sent only if more than two seconds have passed since the
		/// last report.
		/// </summary>
		public void reportProgress(double step)
		{
			double percent = step / numberofStepsSubprocess * 100.0;
			percent = percent * percentStep / 100.0;
			percent += currentPercent;
			if (listener != null && DateTime.Now.Subtract(lastReport).TotalSeconds > 2.0)
			{
				listener.onProgress(percent, "");
				lastReport = DateTime.Now;
			}
		}
		public void endSubProcess()
		{
			currentPercent += percentStep;
			// The last step is pinned to 100 so that rounding in the summed shares cannot leave
			// the total short.
			if (currentStep == numberOfSteps)
				currentPercent = 100.0;
			if (listener != null)
				listener.onProgress(currentPercent, "");
			lastReport = DateTime.Now;
		}
	}
}
