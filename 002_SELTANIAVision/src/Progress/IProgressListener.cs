using System;

namespace SELTANIA.Vision.Progress
{
    //any interface that can be attached to a progress monitor, to monitor
    //the progress of a current process

    public interface IProgressListener
    {
        /// <summary>
        /// percentage is passed as a double; its range is up to the monitor.
        /// </summary>
        void onProgress (double percentage, String info);
    }
}
