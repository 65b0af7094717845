using System;
using System.Diagnostics;
using System.IO;
namespace Zentevo
{
 static class Paths
 {
  // The log lies beside the install folder, which an install swaps as a whole.
  public static void Log(string text)
  {var folder=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"Programs");Directory.CreateDirectory(folder);
   File.AppendAllText(Path.Combine(folder,"ElvaTixRecorder-setup.log"),DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")+" "+text+Environment.NewLine);}
  public static string Quote(string path){return "\""+path+"\"";}
  public static void Open(string target)
  {try{Process.Start(new ProcessStartInfo(target){UseShellExecute=true})?.Dispose();}
   catch(Exception x){Log("Ссылка "+target+": "+x.Message);}}
 }
}
