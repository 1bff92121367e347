// Stands in for WPF's PresentationFramework on mono: FrameworkElement, Control and Label as plain holders of the values set on them.
using System.Windows.Media;

[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public double Height { get; set; }
        public double ActualHeight => RenderSize.Height;
        public bool IsLoaded => IsArrangeValid;
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public Brush Background { get; set; }
        public Brush BorderBrush { get; set; }
        public Brush Foreground { get; set; }
    }

    public class Label : Control
    {
    }
}
