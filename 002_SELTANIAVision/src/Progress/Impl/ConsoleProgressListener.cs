/*
 * Writes each progress report to the console, adding the info text in parentheses only when it is
 * not empty.
 */
using System;

namespace SELTANIA.Vision.Progress.Impl
{
    public class ConsoleProgressListener : IProgressListener
    {
        public void onProgress(double percentage, string info)
        {
            string msg = "Progress " + percentage+"%";
            if(info.Length > 0)
                msg = msg+" ("+info+" )";
            Console.WriteLine(msg);
        }
    }
}
