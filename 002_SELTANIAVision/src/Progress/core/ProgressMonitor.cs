/*
 * Turns progress inside numbered sub-processes into overall percentages for an optional listener.
 * The constructor splits 100% evenly over the steps; each startSubProcess, reportProgress,
 * endSubProcess cycle covers one step, and startSubProcess must come first so the sub-step count
 * is set. Reports in between are sent at most once per two seconds.
 */
using System;
using SELTANIA.Vision.Progress.core;

namespace SELTANIA.Vision.Progress.core
{
    public class ProgressMonitor
    {
        IProgressListener listener;
        DateTime lastReport;
        int numberOfSteps = 0;
        double percentStep = 0;
        double currentPercent = 0;
        int currentStep = 0;
        int numberofStepsSubprocess = 0;
        

        public ProgressMonitor(IProgressListener l, double steps)
        {            
            listener = l;
            // With steps = 4 each sub-process is worth 25%; reportProgress(5) of 10 during the
            // second one gives 5/10*100 = 50, 50*25/100 = 12.5, plus 25 = 37.5.
            percentStep = 100/steps;
            numberOfSteps =(int)steps;
            currentStep = 0;
            currentPercent = 0;
        }

        public void startSubProcess(int steps)
        {
            currentStep++;
            numberofStepsSubprocess = steps;
            if(listener != null)  
                listener.onProgress(currentPercent,"");

            lastReport = DateTime.Now;
        }

        public void reportProgress(double step)
        {
            double stepPercent = step/numberofStepsSubprocess * 100;
            stepPercent = stepPercent * percentStep/100;
            stepPercent = stepPercent + currentPercent;

            if(listener != null)
                if((DateTime.Now.Subtract(lastReport)).TotalSeconds > 2)
                {
                    listener.onProgress(stepPercent,"");
                    lastReport = DateTime.Now;
                }
        }

        public void endSubProcess()
        {
            currentPercent = currentPercent + percentStep;
            // The last step sets exactly 100, so rounding in 100/steps, e.g. three steps of 33.33,
            // cannot leave the total short.
            if(currentStep == numberOfSteps)
                currentPercent = 100;

            if(listener != null)
                listener.onProgress(currentPercent,"");

            lastReport = DateTime.Now;

        }
    }
}
