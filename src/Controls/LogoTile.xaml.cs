/*
 * Code-behind for the LogoTile user control; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelreTra.App.Controls;

public partial class LogoTile : UserControl
{
    public LogoTile() => InitializeComponent();
}
