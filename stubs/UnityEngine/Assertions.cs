// Stand-in for UnityEngine.Assertions: the game only imports the namespace, so it holds just the Assert class, empty.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
