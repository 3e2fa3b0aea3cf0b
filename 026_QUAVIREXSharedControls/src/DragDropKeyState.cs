using System;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// Reads the modifier keys and mouse buttons out of DragEventArgs.KeyState.
	/// </summary>
	public class DragDropKeyState
	{
		// bit of DragEventArgs.KeyState set while Ctrl is held
		private const int CTRL_KEY = 8;

		private int _keyState;

		public DragDropKeyState(int keyState)
		{
			_keyState = keyState;
		}

		/// <summary> Ctrl is held: the drop adds a copy instead of moving the trace. </summary>
		public bool Ctrl { get { return (_keyState & CTRL_KEY) != 0; } }
	}
}
