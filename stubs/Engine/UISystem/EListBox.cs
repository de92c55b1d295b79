// Engine stand-in: Engine.UISystem list controls: EListBox (a list of items, one selected) and
// EComboBox (the same, dropped down). The stand-in input moves the selection of a visible, enabled
// list box with the keys Up and Down (the first one on the screen that takes them).
using System;
using System.Collections.Generic;

namespace Engine.UISystem
{
	public class EListBox : EControl
	{
		public delegate void SelectedIndexChangeDelegate( EListBox sender );

		public class ItemMouseEventArgs : EventArgs
		{
			int itemIndex;

			public ItemMouseEventArgs( int itemIndex )
			{
				this.itemIndex = itemIndex;
			}

			public int ItemIndex { get { return itemIndex; } }
		}

		List<object> items = new List<object>();
		int selectedIndex = -1;

		public event SelectedIndexChangeDelegate SelectedIndexChange;
		public event EventHandler<ItemMouseEventArgs> ItemMouseDoubleClick;

		public IList<object> Items { get { return items; } }

		/// <summary>The selected item's index, -1 when none; a change raises SelectedIndexChange.</summary>
		public int SelectedIndex
		{
			get { return selectedIndex; }
			set
			{
				if( ItemIndex.Change( ref selectedIndex, value, items.Count ) && SelectedIndexChange != null )
					SelectedIndexChange( this );
			}
		}

		/// <summary>Up and Down move the selection.</summary>
		protected override bool OnKeyDown( KeyEvent e )
		{
			int index = selectedIndex;
			if( e.Key == EKeys.Down && index < items.Count - 1 )
				index++;
			else if( e.Key == EKeys.Up && index > 0 )
				index--;
			if( index == selectedIndex || !IsEnabledInHierarchy() )
				return base.OnKeyDown( e );
			SelectedIndex = index;
			return true;
		}
	}

	public class EComboBox : EControl
	{
		public delegate void SelectedIndexChangeDelegate( EComboBox sender );

		List<object> items = new List<object>();
		int selectedIndex = -1;

		public event SelectedIndexChangeDelegate SelectedIndexChange;

		public IList<object> Items { get { return items; } }

		/// <summary>The selected item's index, -1 when none; a change raises SelectedIndexChange.</summary>
		public int SelectedIndex
		{
			get { return selectedIndex; }
			set
			{
				if( ItemIndex.Change( ref selectedIndex, value, items.Count ) && SelectedIndexChange != null )
					SelectedIndexChange( this );
			}
		}
	}

	static class ItemIndex
	{
		/// <summary>Selects the item of that index (-1: none); whether the selection changed.</summary>
		public static bool Change( ref int selectedIndex, int value, int count )
		{
			if( value < -1 || value >= count )
				throw new ArgumentOutOfRangeException( "value" );
			if( selectedIndex == value )
				return false;
			selectedIndex = value;
			return true;
		}
	}
}
