// Stand-in for the Appboy tag wrapper (namespace AppboyTagWrapper): src/ imports the namespace but calls nothing in it.
namespace AppboyTagWrapper
{
    /// <summary>
    /// Placeholder so that `using AppboyTagWrapper;` compiles.
    /// </summary>
    public static class NamespacePlaceholder
    {
    }
}
