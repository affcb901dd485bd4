using System;
using SELTANIA.Vision.Progress.core;
namespace SELTANIA.Vision.Progress.Impl
{
	/// <summary>
	/// Simple Progress Listener
	/// </summary>
	public class ConsoleProgressListener : IProgressListener
	{
		/// <summary>
		/// called when progressed
		/// </summary>
		/// <param name="percentage"> progress status</param>
		/// <param name="info"> additional text</param>
		public void onProgress(double percentage, string info)
		{
			string str = "Progress " + percentage + "%";
			// info must not be null.
			if (info.Length > 0)
				str = str + " (" + info + " )";
			Console.WriteLine(str);
		}
	}
}
