using System.Diagnostics;
namespace Zentevo
{
 static class RecorderControl
 {
  // Asks the recorder to close its main window, so it can save a recording first; false when it has no window to ask.
  public static bool Exit(Process process){return process.CloseMainWindow();}
 }
}
