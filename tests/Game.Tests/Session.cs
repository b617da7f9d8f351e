using System;
using System.IO;
using UnityEngine;
using VallezaFramework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A player over the scene it builds, with its own device storage; commands as a user types them.</summary>
public sealed class Session : IDisposable
{
    public readonly string Storage = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    private readonly string cloudUrl;
    private readonly Action<Player> beforeStart;
    private StringWriter output;
    public Player Player { get; private set; }

    /// <param name="beforeStart">changes the built scene before the app starts</param>
    public Session(string cloudUrl = "http://localhost:9", Action<Player> beforeStart = null)
    {
        this.cloudUrl = cloudUrl;
        this.beforeStart = beforeStart;
        Restart();
    }

    /// <summary>A new start of the app on the same device storage.</summary>
    public void Restart()
    {
        output = new StringWriter();
        Player = new Player(output, Storage, cloudUrl);
        beforeStart?.Invoke(Player);
        Player.Start();
    }

    /// <summary>Runs the commands and returns what the player printed for them.</summary>
    public string Do(params string[] lines)
    {
        int start = output.GetStringBuilder().Length;
        foreach (var line in lines) Player.Execute(line);
        return output.ToString().Substring(start);
    }

    /// <summary>All the player has printed so far.</summary>
    public string Printed => output.ToString();

    public GameObject Find(string name) => Player.Find(name);

    public bool Shown(string entity) => EntityFrameComponent.Instance.GetEntity(entity).gameObject.activeSelf;

    public bool ViewShown<T>() where T : BaseWindow => ViewShown(typeof(T));

    public bool ViewShown(Type view) => ViewFrameComponent.Instance.GetView(view).gameObject.activeSelf;

    /// <summary>The text of the first text component at or under the object.</summary>
    public static string TextOf(Transform t) => t.GetComponentInChildren<UnityEngine.UI.Text>(true)?.text ?? t.GetComponentInChildren<TMPro.TMP_Text>(true).text;

    public T Component<T>() where T : Component => DataFrameComponent.Hierarchy_GetAllObjectsInScene<T>()[0];

    public void Dispose()
    {
        if (Directory.Exists(Storage)) Directory.Delete(Storage, true);
    }
}
