// Stand-in for the shell's shared binding context (ReflectionStudio.Core.Helpers): it holds the
// row a document publishes.
namespace ReflectionStudio.Core.Helpers
{
    public class BindingView
    {
        public static readonly BindingView Instance = new BindingView();

        public object PropertyContext { get; set; }
    }
}
