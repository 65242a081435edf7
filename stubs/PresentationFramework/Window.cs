// Stands in for System.Windows.Window of WPF's PresentationFramework, which Mono does not have.
// Only the type is needed: VBA keeps its MainWindow in a static property, so loading VBA loads the
// window type; nothing in the tests creates or shows a window.
namespace System.Windows
{
    public class Window
    {
    }
}
