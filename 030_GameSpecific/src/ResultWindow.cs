namespace GameSpecific
{
	/// <summary>The window shown once a launched map is left (the launch puts it in
	/// <see cref="MainMenuWindow.ResultWindow"/>); continuing leaves it for its detach window.</summary>
	public abstract class ResultWindow : PostMapWindow
	{
	}
}
