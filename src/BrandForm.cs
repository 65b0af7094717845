using System.Drawing;
using System.Windows.Forms;
namespace Zentevo
{
 class BrandForm:Form
 {
  // Sets up the window from a 96-dpi design; layout stays suspended while the caller adds its controls,
  // and resumes on load, where the whole form is scaled to the screen's dpi at once.
  protected void Chrome(string title,int width,int height)
  {SuspendLayout();AutoScaleDimensions=new SizeF(96f,96f);AutoScaleMode=AutoScaleMode.Dpi;
   Text=title;ClientSize=new Size(width,height);BackColor=Theme.Back;ForeColor=Theme.Ink;
   FormBorderStyle=FormBorderStyle.FixedSingle;MaximizeBox=false;StartPosition=FormStartPosition.CenterScreen;AutoScroll=true;
   Theme.Label(this,title,24,22,300,30,12f,Theme.Ink,FontStyle.Bold);}
  protected override void OnLoad(System.EventArgs e){ResumeLayout();base.OnLoad(e);}
 }
}
