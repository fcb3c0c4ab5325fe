// Plain stand-in for TextMeshPro for this headless build: the game imports the namespace and
// uses none of it.
namespace TMPro
{
    internal static class TMProNamespace { }
}
