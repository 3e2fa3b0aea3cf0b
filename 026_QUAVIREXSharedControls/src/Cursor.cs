/*
 * Holds one cursor position on a plot: the displayed X, Y and Z values as objects, the data set, a
 * pair of point indexes with a fraction locating the position between them, and a separate raw
 * copy of the values. Every public SetValues overload marks the cursor as on the data. Only the
 * internal overload can set the off-data flag, and SetRawValues and AdjustValues throw unless that
 * flag is set, so that overload must be called first.
 */
using System;
using System.Drawing;

namespace QUAVIREX.Shared.Controls
{
	public class Cursor
	{
		protected object	oXValue;
		protected object	oYValue;
		protected object	oZValue;
		protected bool		offData;
		protected object	oXRaw;
		protected object	oYRaw;
		protected object	oZRaw;
		protected Cursor	cursRef;

		/// <summary>
		/// -1 marks an index as unset; the five-argument SetValues stores -1 in iPoint2 to mean a
		/// single point rather than a span.
		/// </summary>
		protected int		iSet		=-1;
		protected int		iPoint1		=-1;
		protected int		iPoint2		=-1;
		protected float		fract;

		protected Region	rgBounds;

		public bool IsOffData
		{
			get{return(offData);}
		}

		public Cursor()
		{
		}

		/// <summary>
		/// The copy leaves Reference and Bounds unset, so the new cursor shares no Region with the
		/// source.
		/// </summary>
		public Cursor(Cursor src)
		{
			this.oXValue=src.oXValue;
			this.oYValue=src.oYValue;
			this.oZValue=src.oZValue;
			this.offData=src.offData;
			this.oXRaw=src.oXRaw;
			this.oYRaw=src.oYRaw;
			this.oZRaw=src.oZRaw;
			this.iSet=src.iSet;
			this.iPoint1=src.iPoint1;
			this.iPoint2=src.iPoint2;
			this.fract=src.fract;
		}

		public Cursor Reference
		{
			get{return(cursRef);}
			set{cursRef=value;}
		}

		public Region Bounds
		{
			get{return(rgBounds);}
			// Disposes the previous Region before replacing it, so a Region handed to this setter
			// is owned by the cursor afterwards.
			set{if(rgBounds!=null)rgBounds.Dispose();rgBounds=value;}
		}

		public void GetValues(out object oXVal,out object oYVal,out object oZVal)
		{
			oXVal=oXValue;
			oYVal=oYValue;
			oZVal=oZValue;
		}

		public void GetValues(out int iS,out object oXVal,out object oYVal,out object oZVal)
		{
			iS=iSet;
			oXVal=oXValue;
			oYVal=oYValue;
			oZVal=oZValue;
		}

		public void GetRawValues(out object oXVal,out object oYVal,out object oZVal)
		{
			oXVal=oXRaw;
			oYVal=oYRaw;
			oZVal=oZRaw;
		}

		public void GetIndexes(out int iS,out int iP1,out int iP2,out float fraction)
		{
			iS=iSet;
			iP1=iPoint1;
			iP2=iPoint2;
			fraction=fract;
		}

		public void SetValues(object oXVal,object oYVal,object oZVal,int iS,int iP1,int iP2,float fraction)
		{
			oXValue=oXVal;
			oYValue=oYVal;
			oZValue=oZVal;
			offData=false;
			iSet=iS;
			iPoint1=iP1;
			iPoint2=iP2;
			fract=fraction;
		}

		public void SetValues(object oXVal,object oYVal,object oZVal,int iS,int iP)
		{
			oXValue=oXVal;
			oYValue=oYVal;
			oZValue=oZVal;
			offData=false;
			iSet=iS;
			iPoint1=iP;
			iPoint2=-1;
			fract=0.0f;
		}

		/// <summary>
		/// Changes only the values; the set and point indexes keep whatever they held before.
		/// </summary>
		public void SetValues(object oXVal,object oYVal,object oZVal)
		{
			oXValue=oXVal;
			oYValue=oYVal;
			oZValue=oZVal;
			offData=false;
		}

		internal void SetValues(object oXVal,object oYVal,object oZVal,bool absPos,int iS,int iP1,int iP2,float fraction)
		{
			oXValue=oXVal;
			oYValue=oYVal;
			oZValue=oZVal;
			offData=absPos;
			iSet=iS;
			iPoint1=iP1;
			iPoint2=iP2;
			fract=fraction;
		}

		internal void SetRawValues(object oXVal,object oYVal,object oZVal)
		{
			if(!offData)
				throw(new Exception("SetRawValues attempted with offData = false"));
			oXRaw=oXVal;
			oYRaw=oYVal;
			oZRaw=oZVal;
		}

		internal void AdjustValues(object oXVal, object oYVal, object oZVal)
		{
			if(!offData)
				throw(new Exception("AdjustValues attempted with offData = false"));
			oXValue=oXVal;
			oYValue=oYVal;
			oZValue=oZVal;
		}

		public int Set{get{return(iSet);}}
	}
}
