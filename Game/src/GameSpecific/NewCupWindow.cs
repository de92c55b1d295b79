/*
 * Fills in the cup variant of the new-tournament screen: it gives its layout, hands the base class
 * a ContinueCupWindow to open once a new cup is started, and gives CupWindow as its default detach
 * window.
 */
namespace GameSpecific
{
	using Engine;
	using Engine.UISystem;
	using GameEntities;
	using GameSpecificEntities;
	using System.Runtime.CompilerServices;

	public class NewCupWindow : NewTournamentWindow
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public NewCupWindow()
		{
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override DefaultMenuWindow GetContinueTournamentWindow()
		{
			return new ContinueCupWindow();
		}

		protected override string GUI
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringCodec.DecodeBase64Text("");
			}
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new CupWindow();
			}
		}
	}
}
