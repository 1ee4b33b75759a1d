// Stand-in for the Unity engine's analytics namespace, of which nothing is used (written from the callers, not the engine's code).
namespace UnityEngine.Analytics;

internal static class Placeholder { }
