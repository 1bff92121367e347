// Stands in for WPF's System.Windows.UIElement (PresentationCore) on mono: the size a host lays the element out to.
namespace System.Windows
{
    public class UIElement
    {
        public Size RenderSize { get; set; }
        public bool IsArrangeValid { get; private set; }

        public void Arrange(Rect finalRect)
        {
            RenderSize = finalRect.Size;
            IsArrangeValid = true;
        }
    }
}
