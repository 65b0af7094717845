/*
 * Installs or updates a per-user copy of a screen recorder under the local application data
 * folder, then launches it on request. The constructor builds the form and wires one main button:
 * it calls Install until the done flag is set, and OpenInstalled after that. Install stops running
 * copies and extracts into a staging folder. It then swaps that folder into place, keeping a
 * backup of any previous folder, writes shortcuts and an uninstall registry entry, and restores
 * the backup if anything fails. Both async paths set busy, which blocks closing the form while
 * they run.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
namespace Zentevo
{
 class SetupForm:BrandForm
 {
  AccentButton install;Label state,heading,description;
  SoftProgress progress;SoftToggle desktop;bool busy,done;
  /// <summary>
  /// Fixed install folder computed once; the button label, extraction target, shortcuts, registry
  /// values and launch all derive from it.
  /// </summary>
  readonly string target;
  public SetupForm(){target=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"Programs","ElvaTixRecorder");
   Chrome("Установка — Lorbetec Digital",800,635);
   Controls.Add(new BrandArtwork(true){Location=new Point(24,70),Size=new Size(337,320)});
   Theme.Label(this,"Покажите. Объясните.",28,402,337,34,18f,Theme.Ink,FontStyle.Bold);
   Theme.Label(this,"Ваш экран. Ваш голос.",30,441,310,25,11f,Theme.Muted);
   Theme.Label(this,"НОВАЯ ВЕРСИЯ / 1.6",396,86,360,23,9f,Theme.Mint,FontStyle.Bold);
   heading=Theme.Label(this,"Всё начинается\nс одной записи",393,125,384,98,24f,Theme.Ink,FontStyle.Bold);
   description=Theme.Label(this,"Лёгкие видео. Чёткий голос.\nНичего лишнего.",397,240,360,57,11f,Theme.Muted);
   Theme.Label(this,"MP4    /    720p · 1080p    /    Без облака",397,310,365,25,9f,Theme.Muted);
   desktop=new SoftToggle{Text="Ярлык на рабочем столе",Checked=true,Location=new Point(397,347),Size=new Size(345,30),Font=Theme.Font(9f)};Controls.Add(desktop);
   // The update-or-install label is chosen from whether the folder exists when the form is built
   // and is not recomputed later.
   install=Theme.Button(this,Directory.Exists(target)?"Обновить до 1.6.7  →":"Установить  →",397,399,228,45,true,async delegate{
    if(done){await OpenInstalled();return;}await Install();});install.Font=Theme.Font(11f,FontStyle.Bold);
   state=Theme.Label(this,"Windows 10 / 11 · Для вашего пользователя",397,457,369,24,8f,Theme.Muted);
   progress=new SoftProgress{Location=new Point(397,386),Size=new Size(365,6),Visible=false};Controls.Add(progress);
   Controls.Add(new Portrait{Location=new Point(397,491),Size=new Size(86,86)});
   Theme.Label(this,"Иван Петров",500,493,275,24,11f,Theme.Ink,FontStyle.Bold);
   Theme.Label(this,"CRM · ERP · Автоматизация бизнеса",500,520,275,22,8f,Theme.Muted);
   var call=Theme.Button(this,"+7 900 000-00-00",500,550,137,28,false,delegate{Paths.Open("tel:+79000000000");});call.Font=Theme.Font(7f);
   var telegram=Theme.Button(this,"@ElvaTix",645,550,131,28,false,delegate{Paths.Open("https://t.me/ElvaTix");});telegram.Font=Theme.Font(7f);
   var site=Theme.Button(this,"www.screenrecorder.example",397,590,379,30,false,delegate{Paths.Open("https://www.screenrecorder.example/");});site.Font=Theme.Font(8f);
   // Refusing to close while busy keeps a folder swap, rollback or launch wait from being
   // abandoned halfway.
   FormClosing+=delegate(object sender,FormClosingEventArgs e){if(busy)e.Cancel=true;};
  }
  protected override void OnPaint(PaintEventArgs e){base.OnPaint(e);
   // Scale factor is the first child control's width over 300, so a width of 300 gives k=1 and the
   // divider is drawn at x=376 from y=75 to 468.
   var old=e.Graphics.Save();float k=Controls[0].Width/300f;
   // Translating by the scroll offset before scaling makes the divider move with scrolled content.
   e.Graphics.TranslateTransform(AutoScrollPosition.X,AutoScrollPosition.Y);e.Graphics.ScaleTransform(k,k);
   using(var line=new Pen(Color.FromArgb(130,255,255,255)))e.Graphics.DrawLine(line,376,75,376,468);
   e.Graphics.Restore(old);}
  async Task OpenInstalled()
  {install.Enabled=false;busy=true;state.Text="Открываем программу…";
   bool opened=false;
   try
   {
    var info=new ProcessStartInfo(Path.Combine(target,"ZentevoRecorder.exe"));info.UseShellExecute=false;info.WorkingDirectory=target;
    using(var app=Process.Start(info))
    {
     if(app==null)throw new IOException("Не удалось запустить программу");
     // Grants the new process permission to bring its own window to the front.
     AllowSetForegroundWindow(app.Id);
     // Polls up to 100 times at 100 ms, about ten seconds; Refresh is needed so HasExited and
     // MainWindowHandle reflect the current process state.
     for(int i=0;i<100;i++)
     {
      await Task.Delay(100);app.Refresh();
      if(app.HasExited)throw new IOException("Программа завершилась при запуске. Откройте журнал ошибок.");
      if(app.MainWindowHandle!=IntPtr.Zero)
      {
       SetForegroundWindow(app.MainWindowHandle);opened=true;break;
      }
     }
     if(!opened)throw new IOException("Программа запускается дольше обычного. Повторите попытку после проверки журнала.");
    }
   }
   catch(Exception x){Paths.Log("Запуск после установки: "+x);state.Text=x.Message;}
   // The form closes only when a main window appeared; otherwise the error stays in the state
   // label and the button is re-enabled for another try.
   busy=false;install.Enabled=true;if(opened)Close();}
  [DllImport("user32.dll")]static extern bool AllowSetForegroundWindow(int processId);
  [DllImport("user32.dll")]static extern bool SetForegroundWindow(IntPtr handle);
  async Task Install()
  {
   // Staging and backup are GUID-suffixed siblings of the target, so their names do not collide
   // with leftovers from earlier runs.
   var staging=target+".stage-"+Guid.NewGuid().ToString("N");string backup=target+".backup-"+Guid.NewGuid().ToString("N");
   bool hadOld=false,movedNew=false;busy=true;install.Enabled=false;desktop.Enabled=false;progress.Visible=true;
   state.Text="Подготавливаем программу…";
   try
   {state.Text="Закрываем предыдущую версию…";var old=Process.GetProcessesByName("ZentevoRecorder");
    foreach(var process in old)
    {
     // Each running instance must agree to exit; a refusal aborts before any file has been
     // touched.
     if(!RecorderControl.Exit(process))throw new IOException("Закройте окно программы записи и повторите обновление.");
     // The 20-second wait runs on the thread pool so the UI thread keeps pumping messages.
     bool exited=await Task.Run(delegate{return process.WaitForExit(20000);});
     if(!exited)throw new IOException("Дождитесь сохранения записи и повторите обновление.");
    }
    // Progress is created on the UI thread, so reports from the extraction thread update the bar
    // and label there.
    IProgress<int> reporter=new Progress<int>(delegate(int value){progress.Value=value;state.Text="Копирование файлов · "+value+"%";});
    await Task.Run(()=>SetupProgram.Extract(staging,r=>reporter.Report(r)));
    // Both executables must exist in staging before the existing folder is moved aside.
    if(!File.Exists(Path.Combine(staging,"ZentevoRecorder.exe"))||!File.Exists(Path.Combine(staging,"ffmpeg.exe")))
     throw new InvalidDataException("Установщик повреждён.");
    // hadOld becomes true only after the move succeeds, so rollback only tries to restore a backup
    // that exists.
    if(Directory.Exists(target))
    {
     Directory.Move(target,backup);hadOld=true;
    }
    Directory.Move(staging,target);movedNew=true;
    progress.Value=90;state.Text="Добавляем ярлыки…";Shortcut(Environment.GetFolderPath(Environment.SpecialFolder.Programs));
    if(desktop.Checked)Shortcut(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
    using(var uninstall=Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\ElvaTixRecorder"))
    {
     uninstall.SetValue("DisplayName","Lorbetec Digital — запись экрана");uninstall.SetValue("Publisher","Lorbetec Digital");
     uninstall.SetValue("DisplayVersion","1.6.7");uninstall.SetValue("InstallLocation",target);
     uninstall.SetValue("DisplayIcon",Path.Combine(target,"ZentevoRecorder.exe"));
     uninstall.SetValue("UninstallString",Paths.Quote(Path.Combine(target,"ZentevoUninstall.exe")));
     uninstall.SetValue("NoModify",1,RegistryValueKind.DWord);uninstall.SetValue("NoRepair",1,RegistryValueKind.DWord);
     // Sums only the target's top-level files and divides by 1024, so 5,242,880 bytes is stored as
     // 5120.
     uninstall.SetValue("EstimatedSize",(int)(new DirectoryInfo(target).GetFiles().SumLength()/1024),RegistryValueKind.DWord);
    }
    Paths.Log("Установка завершена: "+target);
    // Failing to delete the backup is only logged; the installation still counts as finished.
    if(hadOld)
    {
     try{Directory.Delete(backup,true);}
     catch(Exception x){Paths.Log("Резервная копия: "+x.Message);}
    }
    progress.Value=100;await Task.Delay(300);done=true;
    heading.Text="Установка\nзавершена";description.Text="Lorbetec Digital готова к работе.\nМожно записать первое видео.";install.Text="Открыть программу";
    state.Text="Готово · 100% · Версия 1.6.7";
   }
   catch(Exception x)
   {Paths.Log("Установка: "+x);state.Text="Ошибка: "+x.Message;
    // Rollback removes the target only if this run moved the new copy into it, then moves the
    // backup back if the target is now absent; any failure is logged.
    if(hadOld)
    {
     try
     {
      if(movedNew&&Directory.Exists(target))Directory.Delete(target,true);
      if(!Directory.Exists(target))Directory.Move(backup,target);
     }
     catch(Exception restore)
     {
      Paths.Log("Откат: "+restore);
     }
    }
   }
   finally
   {
    // After success the progress bar stays visible and the desktop toggle stays disabled; after
    // failure both return for a retry.
    busy=false;progress.Visible=done;install.Enabled=true;desktop.Enabled=!done;
    // After a successful swap the staging folder no longer exists, so this cleanup only matters
    // when the run failed earlier.
    try{if(Directory.Exists(staging))Directory.Delete(staging,true);}
    catch{}
   }
  }
  /// <summary>
  /// Creates the shortcut through the WScript.Shell COM object using late-bound calls, pointing it
  /// at the installed executable with the install folder as working directory. The finally block
  /// releases both COM objects even when a call throws.
  /// </summary>
  void Shortcut(string folder)
  {Directory.CreateDirectory(folder);var shellType=Type.GetTypeFromProgID("WScript.Shell");
   var shell=Activator.CreateInstance(shellType);object link=null;
   try
   {
    link=shellType.InvokeMember("CreateShortcut",System.Reflection.BindingFlags.InvokeMethod,null,shell,new object[]{Path.Combine(folder,"Lorbetec Digital.lnk")});
    var linkType=link.GetType();
    linkType.InvokeMember("TargetPath",System.Reflection.BindingFlags.SetProperty,null,link,new object[]{Path.Combine(target,"ZentevoRecorder.exe")});
    linkType.InvokeMember("WorkingDirectory",System.Reflection.BindingFlags.SetProperty,null,link,new object[]{target});
    linkType.InvokeMember("Description",System.Reflection.BindingFlags.SetProperty,null,link,new object[]{"Запись экрана и голоса — Lorbetec Digital"});
    linkType.InvokeMember("Save",System.Reflection.BindingFlags.InvokeMethod,null,link,null);
   }
   finally{if(link!=null)Marshal.FinalReleaseComObject(link);Marshal.FinalReleaseComObject(shell);}
  }
 }
 static class FilesExtensions
 {
  /// <summary>
  /// Adds the Length of every file in the array; an empty array gives 0.
  /// </summary>
  public static long SumLength(this FileInfo[] files){long sum=0;foreach(var file in files)sum+=file.Length;return sum;}
 }
}
