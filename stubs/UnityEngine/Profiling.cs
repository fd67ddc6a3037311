// Stand-in for Unity's UnityEngine.Profiling namespace; the game imports it and calls nothing in it.
namespace UnityEngine.Profiling
{
    public static class Profiler { }
}
