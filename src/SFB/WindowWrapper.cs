/*
 * Wraps a raw native window handle so it can be passed wherever an IWin32Window owner is expected.
 */
using System.Windows.Forms;

namespace SFB {
	public class WindowWrapper : IWin32Window
	{
		private System.IntPtr _hwnd;

		public WindowWrapper(System.IntPtr handle)
		{
			_hwnd = handle;
		}

		public System.IntPtr Handle
		{
			get
			{
				return _hwnd;
			}
		}
	}
}
