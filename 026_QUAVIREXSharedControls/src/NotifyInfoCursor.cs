/*
 * Holds a set index, two point indices, a fraction and three objects. The constructor stores the
 * three objects in coord in argument order.
 */
namespace QUAVIREX.Shared.Controls
{
	public class NotifyInfoCursor
	{
		public int set;
		public int p1;
		public int p2;
		public float fract;
		public object[] coord=new object[3];
		
		public NotifyInfoCursor(int iSet, int iP1, int iP2, float percent,object o1,object o2,object o3)
		{
			this.set=iSet;
			this.p1=iP1;
			this.p2=iP2;
			this.fract=percent;
			this.coord[0]=o1;
			this.coord[1]=o2;
			this.coord[2]=o3;
		}
	}
}
