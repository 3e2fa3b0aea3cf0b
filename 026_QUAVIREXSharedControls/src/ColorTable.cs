/*
 * Maps a numeric value to a color and a label through contiguous ranges built from a strictly
 * descending threshold array. The constructors turn each threshold into a ColorBand, reverse their
 * order, and add a default band below the smallest threshold. GetValueColor and GetValueLabel then
 * scan the bands in that order and return the first whose range holds the value.
 */
using System;
using System.Collections;
using System.Drawing;

namespace QUAVIREX.Shared.Controls
{
	public class ColorTable
	{
		/// <summary>
		/// A null bound leaves that side open; when the lookups test a band, the minimum is
		/// inclusive and the maximum exclusive.
		/// </summary>
		public class ColorBand
		{
			protected Color		bandColor;
			protected object	bandMinimum;
			protected object	bandMaximum;
			protected string	bandLabel;

			public Color BandColor
			{
				get{return(bandColor);}
				set{bandColor=value;}
			}
 
			public object BandMinimum
			{
				get{return(bandMinimum);}
				set{bandMinimum=value;}
			}
 
			public object BandMaximum
			{
				get{return(bandMaximum);}
				set{bandMaximum=value;}
			}
 
			public string BandLabel
			{
				get{return(bandLabel);}
				set{bandLabel=value;}
			}
 
			public ColorBand(Color col,object min,object max)
			{
				bandColor=col;
				bandMinimum=min;
				bandMaximum=max;
				bandLabel=string.Empty;
			}

			public ColorBand(Color col,object min,object max,string label)
			{
				bandColor=col;
				bandMinimum=min;
				bandMaximum=max;
				bandLabel=label;
			}
		}

		protected Color			colorDefault	=Color.Gray;
		protected ArrayList		bandList		=new ArrayList();

		/// <summary>
		/// With no bands, every lookup returns gray and an empty label.
		/// </summary>
		public ColorTable()
		{
			colorDefault=Color.Gray;
			bandList.Clear();
		}

		public ColorTable(Color dflt,Color[] cols,float[] vals)
		{
			colorDefault=dflt;
			bandList.Clear();
			if(cols.GetLength(0)!=vals.GetLength(0) || cols.GetLength(0)<=0)
				throw(new ArgumentException("Inconsistent or invalid color/value dimensions specified."));
			float		fLastMin=vals[0];
			int i;
			// Equal neighbours are rejected too, so the thresholds must strictly descend.
			for(i=1;i<vals.GetLength(0);i++)
			{
				if(vals[i]>=fLastMin)
					throw(new ArgumentException("Non-descending value array specified.","vals"));
				fLastMin=vals[i];
			}
			// Example: vals {10,5,0} with colors R,G,B gives R for 10 and up, G for [5,10) and B
			// for [0,5); the value 7 resolves to G.
			for(i=0;i<cols.GetLength(0);i++)
			{
				ColorBand		band;

				if(i==0)
					band=new ColorBand(cols[i],vals[i],null);
				else
					band=new ColorBand(cols[i],vals[i],vals[i-1]);
				// Inserting at the front reverses the order, so the list runs from the lowest
				// range up.
				bandList.Insert(0,band);
			}
			// The loop leaves i at the array length, so vals[i-1] is the smallest threshold and
			// the default color covers everything below it, with no label.
			ColorBand	bandDefault=new ColorBand(dflt,null,vals[i-1]);
			bandList.Insert(0,bandDefault);
		}

		public ColorTable(Color dflt,Color[] cols,float[] vals,string[] labels)
		{
			colorDefault=dflt;
			bandList.Clear();
			if(cols.GetLength(0)!=vals.GetLength(0) || cols.GetLength(0)!=labels.GetLength(0) || cols.GetLength(0)<=0)
				throw(new ArgumentException("Inconsistent or invalid color/value/label dimensions specified."));
			float		fLastMin=vals[0];
			int			i;
			for(i=1;i<vals.GetLength(0);i++)
			{
				if(vals[i]>=fLastMin)
					throw(new ArgumentException("Non-descending value array specified.","vals"));
				fLastMin=vals[i];
			}
			for(i=0;i<cols.GetLength(0);i++)
			{
				ColorBand		band;

				if(i==0)
					band=new ColorBand(cols[i],vals[i],null,labels[i]);
				else
					band=new ColorBand(cols[i],vals[i],vals[i-1],labels[i]);
				bandList.Insert(0,band);
			}
			ColorBand	bandDefault=new ColorBand(dflt,null,vals[i-1]);
			bandList.Insert(0,bandDefault);
		}

		public Color GetValueColor(object oValue)
		{
			float	fVal=DrawingMath.ToFloat(oValue);

			// The first match wins; NaN fails every bounded test and falls through to
			// colorDefault.
			foreach(ColorBand band in bandList)
			{
				float		fMin;
				float		fMax;

				if(band.BandMinimum==null && band.BandMaximum==null)
					return(band.BandColor);

				if(band.BandMinimum==null)
				{
					fMax=DrawingMath.ToFloat(band.BandMaximum);
					if(fVal<fMax)
						return(band.BandColor);
				}
				else if(band.BandMaximum==null)
				{
					fMin=DrawingMath.ToFloat(band.BandMinimum);
					if(fVal>=fMin)
						return(band.BandColor);
				}
				else
				{
					fMin=DrawingMath.ToFloat(band.BandMinimum);
					fMax=DrawingMath.ToFloat(band.BandMaximum);
					if(fVal>=fMin && fVal<fMax)
						return(band.BandColor);
				}
			}
			return(colorDefault);
		}

		public string GetValueLabel(object oValue)
		{
			float	fVal=DrawingMath.ToFloat(oValue);

			// Runs the same search as GetValueColor but returns the band's label instead.
			foreach(ColorBand band in bandList)
			{
				float		fMin;
				float		fMax;

				if(band.BandMinimum==null && band.BandMaximum==null)
					return(band.BandLabel);

				if(band.BandMinimum==null)
				{
					fMax=DrawingMath.ToFloat(band.BandMaximum);
					if(fVal<fMax)
						return(band.BandLabel);
				}
				else if(band.BandMaximum==null)
				{
					fMin=DrawingMath.ToFloat(band.BandMinimum);
					if(fVal>=fMin)
						return(band.BandLabel);
				}
				else
				{
					fMin=DrawingMath.ToFloat(band.BandMinimum);
					fMax=DrawingMath.ToFloat(band.BandMaximum);
					if(fVal>=fMin && fVal<fMax)
						return(band.BandLabel);
				}
			}
			return(string.Empty);
		}

		public ColorBand[] Bands
		{
			get
			{
				// The array is new but the bands are shared, so changing a band's bounds through
				// it changes later lookups.
				ColorBand[]	colors=new ColorBand[bandList.Count];
				for(int i=0;i<bandList.Count;i++)
				{
					colors[i]=(ColorBand)bandList[i];
				}
				return(colors);
			}
		}

		public Color DefaultColor
		{
			get{return(colorDefault);}
		}
	}
}
