/*
 * Subclasses the Windows Forms list box, adding no behavior of its own.
 */
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace SysFramework.Tools.SysListBox
{
	public class SysListBox : ListBox
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SysListBox()
		{
		}
	}
}
