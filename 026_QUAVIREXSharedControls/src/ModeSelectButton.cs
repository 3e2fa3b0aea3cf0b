/*
 * Draws a drop-down arrow and a two-line vertical separator near the right edge of a standard
 * button. Painting is done in a handler for the button's own Paint event, which is attached in the
 * constructor, so these marks are drawn over the normal button face. Changing any of the three
 * color properties repaints the button. Mouse enter, leave and up also repaint it, so the marks
 * are drawn again after the button's hover or press redraw.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace QUAVIREX.Shared.Controls
{
	public class ModeSelectButton : System.Windows.Forms.Button
	{
		[Category("Appearance")]
		[Description("Color of the drop down arrow")]
		public Color ArrowColor
		{
			get { return this.colArrow; }
			set
			{
				this.colArrow = value;
				Invalidate();
			}
		}
		
		[Category("Appearance")]
		[Description("Color of the separator's shadow")]
		public Color DarkColor
		{
			get { return this.colDark; }
			set
			{
				this.colDark = value;
				Invalidate();
			}
		}
		
		[Category("Appearance")]
		[Description("Color of the separator's highlight")]
		public Color LightColor
		{
			get { return this.colLight; }
			set
			{
				this.colLight = value;
				Invalidate();
			}
		}
		
		private Color colArrow=SystemColors.ControlDark;
		private Color colDark=SystemColors.ControlDark;
		private Color colLight=SystemColors.ControlLightLight;

		public ModeSelectButton()
		{
			this.Paint += new PaintEventHandler(ButtonPaint);
		}
		
		protected override void OnMouseEnter(EventArgs e)
		{
			Invalidate();
			base.OnMouseEnter (e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			Invalidate();
			base.OnMouseLeave (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			Invalidate();
			base.OnMouseUp (e);
		}
		
		private void ButtonPaint(object sender, PaintEventArgs e)
		{
			Graphics grfx=e.Graphics;
			Rectangle rc=ClientRectangle;


			// The arrow is centered on x = Width-7. Its top row is 5 pixels wide, its middle row
			// is 3 pixels wide, and a 2-pixel stem finishes the point. For example, with Width 80
			// and Height 24: row 11 spans x 71..75, row 12 spans x 72..74, and column 73 spans
			// rows 12..13.
			Pen p=new Pen(colArrow);
			Point pt1=new Point(rc.Width-9,rc.Height/2-1);
			Point pt2=new Point(rc.Width-5,rc.Height/2-1);

			grfx.DrawLine(p,pt1,pt2);

			pt1.X=rc.Width-8;
			pt1.Y=rc.Height/2;
			pt2.X=rc.Width-6;
			pt2.Y=rc.Height/2;

			grfx.DrawLine(p,pt1,pt2);

			pt1.X=rc.Width-7;
			pt1.Y=rc.Height/2;
			pt2.X=rc.Width-7;
			pt2.Y=rc.Height/2+1;

			grfx.DrawLine(p,pt1,pt2);

			p.Dispose();

			// The separator is a dark line at Width-12 with a light line beside it at Width-11.
			// Both run from y=4 to Height-5. Each pen is disposed before the next one is created.
			p=new Pen(colDark);
			pt1.X=rc.Width-12;
			pt1.Y=4;
			pt2.X=rc.Width-12;
			pt2.Y=rc.Height-5;

			grfx.DrawLine(p,pt1,pt2);

			p.Dispose();

			p=new Pen(colLight);
			pt1.X=rc.Width-11;
			pt1.Y=4;
			pt2.X=rc.Width-11;
			pt2.Y=rc.Height-5;

			grfx.DrawLine(p,pt1,pt2);

			p.Dispose();



		}//ButtonPaint
	}
}
