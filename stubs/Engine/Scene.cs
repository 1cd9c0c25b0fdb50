// Stand-in for Unity's scenes: Scene and SceneManager. Loading a scene destroys the objects of the
// active one (but those kept by DontDestroyOnLoad) and raises sceneUnloaded.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement;

public struct Scene : IEquatable<Scene>
{
    internal int handle;

    public string name { get; internal set; }

    public bool Equals(Scene other) => handle == other.handle;

    public override bool Equals(object obj) => obj is Scene other && Equals(other);

    public override int GetHashCode() => handle;

    public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;

    public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
}

public static class SceneManager
{
    private static int s_NextHandle = 2;
    private static Scene s_ActiveScene = new Scene { handle = 1, name = "Main" };

    internal static readonly Scene DontDestroyOnLoadScene = new Scene { handle = -1, name = "DontDestroyOnLoad" };

    public static event Action<Scene> sceneUnloaded;

    public static Scene GetActiveScene() => s_ActiveScene;

    public static void LoadScene(string sceneName)
    {
        Scene unloaded = s_ActiveScene;
        // The old scene's root objects are destroyed, and the new scene made active, within this
        // call, unlike Unity, where LoadScene completes in the next frame.
        foreach (GameObject gameObject in GameObject.All.Where(gameObject => gameObject.transform.parent == null && gameObject.scene == unloaded).ToList())
        {
            Object.DestroyNow(gameObject);
        }

        s_ActiveScene = new Scene { handle = s_NextHandle++, name = sceneName };
        sceneUnloaded?.Invoke(unloaded);
    }
}
