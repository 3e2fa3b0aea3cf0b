using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// Encapsulates an object that provides interactive drag and drop behavior using mouse events and the Windows
	/// cursor to give the user visual feedback.
	/// </summary>
	[Serializable]
	public class DragHandle
	{
		//	-------------------------------------------------------------------------------------------
		//	Fields
		//	-------------------------------------------------------------------------------------------
		
		///	<summary>
		///	The	physical point of attachment that can be dragged.
		///	</summary>
		protected PointF								attachPoint;
		
		///	<summary>
		///	A stored reference to an object that represents the active drag region.
		///	</summary>
		protected Region								activeRegion;

		///	<summary>
		///	The	cursor that	will be shown while dragging.
		///	</summary>
		protected System.Windows.Forms.Cursor								dragCursor;



		//	-------------------------------------------------------------------------------------------
		//	Properties
		//	-------------------------------------------------------------------------------------------

		/// <summary>
		/// The point of attachment that can be dragged.
		/// </summary>
		/// <value>The attach point.</value>
		public PointF AttachPoint
		{
			get
			{
				return attachPoint;
			}
			set
			{
				// PointF is a struct, so this stores a copy. Changing the caller's variable later
				// does not move the handle.
				attachPoint = value;
			}
		}


		/// <summary>
		/// An object that represents the active drag region.
		/// </summary>
		public Region ActiveRegion
		{
			get
			{
				return activeRegion;
			}
			set
			{
				// The handle owns its region: the previous one is disposed before the new one is
				// stored, so callers must not use it afterwards. Assigning the region already held
				// disposes it and then keeps it, so only assign a different instance.
				if (activeRegion != null)
				{
					activeRegion.Dispose();
					activeRegion = null;
				}
				activeRegion = value;
			}
		}


		/// <summary>
		/// The	cursor that	will be shown while dragging.
		/// </summary>
		/// <value>The drag cursor.</value>
		public System.Windows.Forms.Cursor DragCursor
		{
			get
			{
				return dragCursor;
			}
			set
			{
				dragCursor = value;
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="T:DragHandle"/> class.
		/// </summary>
		/// <param name="pt">An instance of a System.Drawing.PointF structure that represents the physical point of attachment that can be dragged.</param>
		/// <param name="rg">An instance of a System.Drawing.Region object that represents the active drag region.</param>
		/// <param name="cur">An instance of a System.Windows.Forms.Cursor that will be shown when the user drags the connection point.</param>
		public DragHandle(PointF pt, Region rg, System.Windows.Forms.Cursor cur)
		{
			attachPoint					=	pt;
			// The region is stored as given, not copied, and is disposed if ActiveRegion is later
			// replaced.
			activeRegion				=	rg;
			dragCursor					=	cur;
		}
	}

}
