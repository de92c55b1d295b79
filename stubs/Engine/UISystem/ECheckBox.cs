// Engine stand-in: Engine.UISystem.ECheckBox, a control that is checked or not.
namespace Engine.UISystem
{
	public class ECheckBox : EControl
	{
		public delegate void CheckedChangeDelegate( ECheckBox sender );

		bool isChecked;

		/// <summary>Raised when the box is checked or cleared.</summary>
		public event CheckedChangeDelegate CheckedChange;

		public bool Checked
		{
			get { return isChecked; }
			set
			{
				if( isChecked == value )
					return;
				isChecked = value;
				if( CheckedChange != null )
					CheckedChange( this );
			}
		}
	}
}
