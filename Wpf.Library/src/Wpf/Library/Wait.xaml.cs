/*
 * Displays the window defined in its XAML and adds no behavior.
 */
using System.Windows;
using Size = System.Windows.Size;

namespace Wpf.Library
{
	public partial class Wait : Window
	{
		public Wait()
		{
			this.InitializeComponent();
		}
	}
}
