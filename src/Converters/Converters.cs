/*
 * WPF binding converters. The two enum-to-bool converters compare the bound value with an enum
 * name given as the converter parameter, and write that enum value back when a control becomes
 * checked. The brush converters map server load and tunnel state to shared frozen colour brushes
 * and work one way only.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using BelreTra.App.Models;
using BelreTra.App.Services;

namespace BelreTra.App.Converters;

/// <summary>Maps AppSection → bool for ToggleButton IsChecked (ConvertBack returns the section).</summary>
public sealed class SectionToBoolConverter : IValueConverter
{
    /// <summary>
    /// True only when the value is an AppSection equal to the parameter parsed as an AppSection
    /// name; a missing or unparsable parameter gives false.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value is AppSection s && parameter is string p && Enum.TryParse<AppSection>(p, out var t) && s == t;

    /// <summary>
    /// Only a checked (true) value writes the parsed section back; false or an unparsable parameter
    /// returns Binding.DoNothing, leaving the source unchanged.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => value is true && parameter is string p && Enum.TryParse<AppSection>(p, out var t) ? t : Binding.DoNothing;
}

public sealed class LocationCategoryToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value is LocationCategory c && parameter is string p && Enum.TryParse<LocationCategory>(p, out var t) && c == t;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => value is true && parameter is string p && Enum.TryParse<LocationCategory>(p, out var t) ? t : Binding.DoNothing;
}

/// <summary>Medium/High → cyan/red brush, otherwise green; bars at or beyond the load level → muted.</summary>
public sealed class LoadBarBrushConverter : IValueConverter
{
    /// <summary>
    /// Each brush is built once and frozen, so one read-only instance is shared by every binding.
    /// </summary>
    private static readonly Brush Green = FrozenBrush(255, 46, 175, 110), Cyan = FrozenBrush(255, 65, 198, 232), Red = FrozenBrush(255, 210, 69, 69), Muted = FrozenBrush(255, 212, 219, 232);
    private static Brush FrozenBrush(byte a, byte r, byte g, byte b) { var br = new SolidColorBrush(Color.FromArgb(a, r, g, b)); br.Freeze(); return br; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The parameter is the bar's index as text; any other input falls back to Muted.
        if (value is ServerLoad load && parameter is string p && int.TryParse(p, out var bar))
        {
            // active is the count of lit bars: Medium lights 2, High 3, anything else 1. For
            // example, High with bar "2" gives 2 < 3, so Red; Medium with bar "2" gives 2 >= 2, so
            // Muted.
            var active = load switch { ServerLoad.Medium => 2, ServerLoad.High => 3, _ => 1 };
            if (bar >= active) return Muted;
            return load switch { ServerLoad.Medium => Cyan, ServerLoad.High => Red, _ => Green };
        }
        return Muted;
    }
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
}

public sealed class StateToDotBrushConverter : IValueConverter
{
    private static readonly Brush Gray = FrozenBrush(255, 139, 149, 171), Cyan = FrozenBrush(255, 65, 198, 232), Green = FrozenBrush(255, 46, 175, 110), Red = FrozenBrush(255, 210, 69, 69);
    private static Brush FrozenBrush(byte a, byte r, byte g, byte b) { var br = new SolidColorBrush(Color.FromArgb(a, r, g, b)); br.Freeze(); return br; }

    /// <summary>
    /// Connected, Connecting and Error get green, cyan and red; other states and non-TunnelState
    /// values are gray.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value is TunnelState s ? s switch { TunnelState.Connected => Green, TunnelState.Connecting => Cyan, TunnelState.Error => Red, _ => Gray } : Gray;
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
}
