// Stand-in for the Unity player: builds what the start scene holds and runs the engine loop.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the start-screen objects and then hands control to EngineLoop.Run.
/// </summary>
public static class Program
{
    public static void Main()
    {
        CreateScene();
        EngineLoop.Run();
    }

    /// <summary>
    /// Builds a canvas holding a mask image and an error panel with text, quit and retry buttons,
    /// then attaches GameApplication to its own host object and returns it.
    /// </summary>
    public static GameApplication CreateScene()
    {
        var canvas = new GameObject("startUIRoot").AddComponent<Canvas>();
        var startMask = Child("startMask", canvas.gameObject).AddComponent<Image>();
        var errorRoot = Child("startErrorRoot", canvas.gameObject);
        // The error panel and everything parented under it start hidden.
        errorRoot.SetActive(false);
        var errorText = Child("startErrorText", errorRoot).AddComponent<Text>();
        var quitButton = Child("quitButton", errorRoot).AddComponent<Button>();
        var retryButton = Child("retryButton", errorRoot).AddComponent<Button>();
        var retryText = Child("retryButtonText", retryButton.gameObject).AddComponent<Text>();

        var host = new GameObject("GameApplication");
        // The host stays inactive so GameApplication's Awake and OnEnable run only after every UI
        // field below is assigned; activating it at the end triggers them.
        host.SetActive(false);
        var app = host.AddComponent<GameApplication>();
        app.startUIRoot = canvas;
        app.startMask = startMask;
        app.startErrorRoot = errorRoot;
        app.startErrorText = errorText;
        app.quitButton = quitButton;
        app.retryButton = retryButton;
        app.retryButtonText = retryText;
        host.SetActive(true);
        return app;
    }

    static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        // Passing false keeps the child's local transform instead of preserving its world
        // position.
        child.transform.SetParent(parent.transform, false);
        return child;
    }
}
