// Stand-in for namespaces that src/ only imports (UnityEngine.Video, .Audio, .Playables, .Rendering, .Purchasing, .Assertions, Tabtale.TTPlugins): one placeholder type each, so the using lines compile.
namespace UnityEngine.Video
{
    /// <summary>
    /// Placeholder: src/ imports this namespace but uses none of its types.
    /// </summary>
    public static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.Audio
{
    /// <summary>
    /// Placeholder: src/ imports this namespace but uses none of its types.
    /// </summary>
    public static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.Playables
{
    /// <summary>
    /// Placeholder: src/ imports this namespace but uses none of its types.
    /// </summary>
    public static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Placeholder: src/ imports this namespace but uses none of its types.
    /// </summary>
    public static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Placeholder: src/ imports this namespace but uses none of its types.
    /// </summary>
    public static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>
    /// Placeholder: src/ imports this namespace but calls nothing in it (no Assert call).
    /// </summary>
    public static class NamespacePlaceholder
    {
    }
}

namespace Tabtale.TTPlugins
{
    /// <summary>
    /// Placeholder: src/ imports this namespace but uses none of its types.
    /// </summary>
    public static class NamespacePlaceholder
    {
    }
}
