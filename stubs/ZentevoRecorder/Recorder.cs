// Stand-in for the screen recorder that the setup installs: one empty window, nothing recorded.
using System;
using System.Windows.Forms;
namespace Zentevo
{
 static class Recorder
 {
  [STAThread]static void Main(){Application.Run(new Form{Text="ZentevoRecorder — заглушка"});}
 }
}
