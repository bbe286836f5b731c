/*
 * Subclasses the Windows Forms table layout panel; all layout behavior comes unchanged from
 * TableLayoutPanel.
 */
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace SysFramework.Tools.SysTableLayout
{
	public class SysTableLayoutPanel : TableLayoutPanel
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SysTableLayoutPanel()
		{
		}
	}
}
