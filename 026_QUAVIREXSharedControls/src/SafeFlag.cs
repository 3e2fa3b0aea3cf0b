/*
 * A boolean flag whose property reads and writes under a lock on the object.
 */
namespace QUAVIREX.Shared.Controls
{
	public class SafeFlag
	{
		public bool flag;

		public SafeFlag(bool bFlag)
		{
			flag = bFlag;
		}

		public bool Flag
		{
			get { lock (this) { return flag; } }
			set { lock (this) { flag = value; } }
		}
	}
}
