// Engine stand-in: Engine.Utils.CriticalSection, a lock that one thread holds at a time.
using System.Threading;

namespace Engine.Utils
{
	public class CriticalSection
	{
		public void Enter()
		{
			Monitor.Enter( this );
		}

		public void Leave()
		{
			Monitor.Exit( this );
		}
	}
}
