/*
 * Describes one colored band drawn behind a plot along a given axis, between start and end
 * coordinates held as untyped objects, with a stripe flag. The name and axis are fixed at
 * construction. Every other setter stores its value and, once a parent plot is assigned, calls its
 * RefreshBackgroundBands so the change shows without a separate redraw.
 */
using System.Drawing;

namespace QUAVIREX.Shared.Controls
{
	public class BackgroundBand
	{
		protected string			name								=string.Empty;
		/// <summary>
		/// Null until a plot is assigned; until then the setters skip the refresh.
		/// </summary>
		protected QuavirexPlot			parent								=null;
		protected PlotAxis			plotAxis;

		protected Color				bandColor							=Color.LightGray;
		protected object			startCoord;
		protected object			endCoord;
		protected bool				stripe;

		public string Name
		{
			get{return(name);}
		}

		public QuavirexPlot Parent
		{
			get{return(parent);}
			set{parent=value;}
		}

		public PlotAxis Axis
		{
			get{return(plotAxis);}
		}

		public Color BandColor
		{
			get{return(bandColor);}
			set
			{
				bandColor=value;
				if(parent!=null)
					parent.RefreshBackgroundBands();
			}
		}
		public object StartCoordinate
		{
			get{return(startCoord);}
			set{
				startCoord=value;
				if(parent!=null)
					parent.RefreshBackgroundBands();
			}
		}
		public object EndCoordinate
		{
			get{return(endCoord);}
			set{
				endCoord=value;
				if(parent!=null)
					parent.RefreshBackgroundBands();
			}
		}
		public bool Stripe
		{
			get{return(stripe);}
			set{
				stripe=value;
				if(parent!=null)
					parent.RefreshBackgroundBands();
			}
		}

		public BackgroundBand(string sName,Color col,PlotAxis axis,object start,object end,bool bStripe)
		{
			name=sName;
			bandColor=col;
			plotAxis=axis;
			startCoord=start;
			endCoord=end;
			stripe=bStripe;
		}
	}
}
