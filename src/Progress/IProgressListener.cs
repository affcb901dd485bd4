/*
 * Callback interface through which a percentage and a text note are reported.
 */
using System;

namespace SELTANIA.Vision.Progress
{
  public interface IProgressListener
  {
    void onProgress( double percentage, String info);
  }
}
