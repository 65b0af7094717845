/*
 * xUnit tests drive the setup form, the extractor and the recorder control against a throwaway
 * data folder. Parallel runs are turned off because each test changes a process-wide environment
 * variable. The install tests find buttons and the status label by their text, then pump the
 * message loop until the install ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
[assembly:CollectionBehavior(DisableTestParallelization=true)]
namespace Zentevo
{
 // Each test points LocalApplicationData (XDG_DATA_HOME under Mono) at a folder of its own.
 public class SetupTests:IDisposable
 {
  /// <summary>
  /// A fresh GUID-named folder for each test instance, so tests do not share install targets or
  /// logs; Dispose deletes it recursively.
  /// </summary>
  readonly string data=Path.Combine(Path.GetTempPath(),"zentevo-"+Guid.NewGuid().ToString("N"));
  string Target=>Path.Combine(data,"Programs","ElvaTixRecorder");
  string Log=>File.ReadAllText(Path.Combine(data,"Programs","ElvaTixRecorder-setup.log"));
  public SetupTests(){Environment.SetEnvironmentVariable("XDG_DATA_HOME",data);}
  public void Dispose(){Directory.Delete(data,true);}
  /// <summary>
  /// Single throws unless exactly one top-level button has this text, so each lookup also asserts
  /// that the button is offered.
  /// </summary>
  static Button Find(Form form,string text){return form.Controls.OfType<Button>().Single(b=>b.Text==text);}
  [Fact]public void OffersInstallOrUpdate()
  {using(var form=new SetupForm())Find(form,"Установить  →");
   // An existing target folder changes the offer from install to update.
   Directory.CreateDirectory(Target);
   using(var form=new SetupForm())Find(form,"Обновить до 1.6.7  →");}
  // Clicks the install button and pumps messages until the install has ended; a close asked for once the
  // folders are swapped is refused.
  void Install(string text)
  {bool refused=false;
   using(var form=new SetupForm())
   {form.Show();var button=Find(form,text);var state=form.Controls.OfType<Label>().Single(l=>l.Text.StartsWith("Windows 10"));
    // Tries to close the form once the status reaches the shortcut step; refused is true if the
    // form is still visible afterwards.
    state.TextChanged+=delegate{if(state.Text=="Добавляем ярлыки…"){form.Close();refused=form.Visible;}};
    button.PerformClick();
    // Polls while the button stays disabled, up to 400 times at 50 ms each, which is about 20
    // seconds, before asserting that the install has ended.
    for(int i=0;i<400&&!button.Enabled;i++){Application.DoEvents();Thread.Sleep(50);}
    Assert.True(button.Enabled);}
   Assert.True(refused);Assert.Empty(Directory.GetDirectories(Path.GetDirectoryName(Target),"*.stage-*"));}
  [Fact]public void InstallLeavesThePayload()
  {Install("Установить  →");
   Assert.True(File.Exists(Path.Combine(Target,"ZentevoRecorder.exe")));Assert.True(File.Exists(Path.Combine(Target,"ffmpeg.exe")));}
  // Under Mono the update stops at the shortcuts, so it is rolled back to the earlier install.
  [Fact]public void FailedUpdateRestoresTheEarlierInstall()
  {Directory.CreateDirectory(Target);File.WriteAllText(Path.Combine(Target,"earlier.txt"),"1.6.6");
   Install("Обновить до 1.6.7  →");
   // Only the earlier file remains, which shows that the new payload was rolled back.
   Assert.Equal(new[]{Path.Combine(Target,"earlier.txt")},Directory.GetFiles(Target));
   Assert.Empty(Directory.GetDirectories(Path.GetDirectoryName(Target),"*.backup-*"));
   Assert.Contains("Установка: ",Log);}
  [Fact]public void ExtractReportsProgressToTheEnd()
  {var done=new List<int>();SetupProgram.Extract(Target,done.Add);
   // Progress has to end at 100 and never go down.
   Assert.Equal(100,done.Last());Assert.Equal(done.OrderBy(v=>v),done);
   foreach(var name in new[]{"ZentevoRecorder.exe","ffmpeg.exe","ZentevoUninstall.exe"})Assert.True(File.Exists(Path.Combine(Target,name)),name);}
  [Fact]public void ExitEndsARunningRecorder()
  {SetupProgram.Extract(Target,delegate{});
   using(var recorder=Process.Start(new ProcessStartInfo(Path.Combine(Target,"ZentevoRecorder.exe")){UseShellExecute=false}))
   {Thread.Sleep(2000);Assert.True(RecorderControl.Exit(recorder));Assert.True(recorder.WaitForExit(20000));}}
  [Fact]public void FailedLinkIsLogged()
  {using(var form=new SetupForm()){form.Show();Find(form,"@ElvaTix").PerformClick();}
   Assert.Contains("https://t.me/ElvaTix",Log);}
 }
}
