using System.Linq;
using System.Reflection;

namespace Host
{
    // Registers the prefabs and every scene builder: each static Register() of a class in namespace Host.Scenes.
    public static class Registry
    {
        public static void RegisterAll()
        {
            Prefabs.Register();
            foreach (var t in typeof(Registry).Assembly.GetTypes().Where(t => t.Namespace == "Host.Scenes").OrderBy(t => t.FullName))
                t.GetMethod("Register", BindingFlags.Public | BindingFlags.Static, null, System.Type.EmptyTypes, null)?.Invoke(null, null);
        }
    }
}
