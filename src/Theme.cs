/*
 * Holds the dark colour palette and factory methods that build a label or button, add it to the
 * parent's controls and return it. Also declares a few empty control subclasses and a placeholder
 * control that draws its own outline.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace Zentevo
{
 static class Theme
 {
  public static readonly Color Back=Color.FromArgb(20,22,28),Ink=Color.FromArgb(238,240,244),Muted=Color.FromArgb(142,148,160),Mint=Color.FromArgb(70,222,172);
  public static Font Font(float size,FontStyle style=FontStyle.Regular){return new Font("Segoe UI",size,style);}
  public static Label Label(Control parent,string text,int x,int y,int width,int height,float size,Color color,FontStyle style=FontStyle.Regular)
  {var label=new Label{Text=text,Location=new Point(x,y),Size=new Size(width,height),Font=Font(size,style),ForeColor=color,BackColor=Color.Transparent};parent.Controls.Add(label);return label;}
  /// <summary>
  /// Accent buttons are filled with the accent colour and use the background colour for text; plain
  /// buttons use the background fill, light text and a muted border.
  /// </summary>
  public static AccentButton Button(Control parent,string text,int x,int y,int width,int height,bool accent,EventHandler click)
  {var button=new AccentButton{Text=text,Location=new Point(x,y),Size=new Size(width,height),FlatStyle=FlatStyle.Flat,BackColor=accent?Mint:Back,ForeColor=accent?Back:Ink};
   button.FlatAppearance.BorderColor=accent?Mint:Muted;button.Click+=click;parent.Controls.Add(button);return button;}
 }
 class AccentButton:Button{}
 class SoftToggle:CheckBox{}
 class SoftProgress:ProgressBar{}
 // The brand art is missing: a blank placeholder, outlined in the accent colour where accent is set.
 class BrandArtwork:Control
 {
  /// <summary>
  /// Chooses the outline colour: accent, or muted when false.
  /// </summary>
  readonly bool accent;
  public BrandArtwork(bool accent){this.accent=accent;BackColor=Color.FromArgb(32,36,44);}
  /// <summary>
  /// Width-1 and Height-1 keep the one-pixel outline's right and bottom edges inside the control; a
  /// 100×50 control draws from 0,0 to 99,49.
  /// </summary>
  protected override void OnPaint(PaintEventArgs e){using(var pen=new Pen(accent?Theme.Mint:Theme.Muted))e.Graphics.DrawRectangle(pen,0,0,Width-1,Height-1);}
 }
 // The portrait is missing too: the same blank placeholder.
 class Portrait:BrandArtwork{public Portrait():base(false){}}
}
