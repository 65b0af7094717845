/*
 * Runs the setup form on an STA thread and unpacks the zip payload embedded in the assembly into a
 * folder, entry by entry.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
namespace Zentevo
{
 static class SetupProgram
 {
  [STAThread]static void Main(){Application.EnableVisualStyles();Application.SetCompatibleTextRenderingDefault(false);Application.Run(new SetupForm());}
  // Unpacks the payload that the build embeds (payload.zip) into folder, reporting the percent of entries done.
  public static void Extract(string folder,Action<int> progress)
  {Directory.CreateDirectory(folder);
   using(var zip=new ZipArchive(typeof(SetupProgram).Assembly.GetManifestResourceStream("payload.zip")))
    for(int i=0;i<zip.Entries.Count;i++)
    {var entry=zip.Entries[i];var path=Path.Combine(folder,entry.FullName);Directory.CreateDirectory(Path.GetDirectoryName(path));
     // Directory entries have an empty Name and hold no data, so only file entries are copied.
     if(entry.Name.Length>0)using(var from=entry.Open())using(var to=File.Create(path))from.CopyTo(to);
     // Integer percent of entries handled: three entries report 33, 66 and 100.
     progress((i+1)*100/zip.Entries.Count);
    }
  }
 }
}
