// Stand-in for the A2Store library (namespace A2Store): src/ imports the namespace but calls nothing in it.
namespace A2Store
{
    /// <summary>
    /// Placeholder so that `using A2Store;` compiles.
    /// </summary>
    public static class NamespacePlaceholder
    {
    }
}
