// Stands in for WPF's ElementHost (WindowsFormsIntegration) on mono: a plain WinForms control that holds its WPF child
// and lays it out to its own size; it draws nothing of the child.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows.Forms.Integration
{
    public class ElementHost : Control
    {
        private UIElement _Child;

        public UIElement Child
        {
            get => _Child;
            set
            {
                _Child = value;
                ArrangeChild();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ArrangeChild();
        }

        private void ArrangeChild() => _Child?.Arrange(new Rect(0, 0, ClientSize.Width, ClientSize.Height));
    }
}
