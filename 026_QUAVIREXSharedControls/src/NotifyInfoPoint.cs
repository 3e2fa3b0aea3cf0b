/*
 * Holds a set index, a point index and three objects, which the constructor stores in coord in
 * argument order.
 */
namespace QUAVIREX.Shared.Controls
{
	public class NotifyInfoPoint
	{
		public int set;
		public int point;
		public object[] coord=new object[3];
		
		public NotifyInfoPoint(int iSet,int iPoint,object o1,object o2,object o3)
		{
			this.set=iSet;
			this.point=iPoint;
			this.coord[0]=o1;
			this.coord[1]=o2;
			this.coord[2]=o3;
		}

	}
}
