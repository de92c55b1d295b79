// Engine stand-in: Engine.Utils.Pair, two values kept together.
namespace Engine.Utils
{
	public struct Pair<T1, T2>
	{
		public T1 First;
		public T2 Second;

		public Pair( T1 first, T2 second )
		{
			First = first;
			Second = second;
		}
	}
}
