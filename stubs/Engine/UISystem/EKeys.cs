// Engine stand-in: Engine.UISystem.EKeys, the keys that the stand-in input ("key <name>") can press.
namespace Engine.UISystem
{
	public enum EKeys
	{
		Back = 8,
		Tab = 9,
		Return = 13,
		Shift = 16,
		Escape = 27,
		Space = 32,
		Home = 36,
		Up = 38,
		Down = 40,
		D0 = 48, D1, D2, D3, D4, D5, D6, D7, D8, D9,
		A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
	}
}
