using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the program as the host does, each test in a fresh "process": a new engine, a data
/// folder of its own, and the game's singletons dropped, as a restart would.
/// </summary>
public sealed class TestRun : IDisposable
{
    public readonly string DataPath;
    private readonly StringWriter m_log = new StringWriter();
    private readonly TextWriter m_console = Console.Out;

    public TestRun()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "salon-test-" + Guid.NewGuid().ToString("N"));
        Console.SetOut(m_log);
        Restart();
    }

    /// <summary>
    /// What the program printed so far.
    /// </summary>
    public string Log { get { return m_log.ToString(); } }

    /// <summary>
    /// Ends the running program and starts a new one on the same data folder.
    /// </summary>
    public void Restart()
    {
        Engine.Reset();
        TabTale.Plugins.PSDK.PSDKMgr.TestReset();
        Facebook.Unity.FB.TestReset();
        foreach (Type type in typeof(Game).Assembly.GetTypes())
        {
            FieldInfo instance = type.IsGenericTypeDefinition ? null : type.GetField("s_instance", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            if (instance != null && !instance.IsLiteral)
            {
                instance.SetValue(null, null);
            }
        }
        Engine.DataPath = DataPath;
    }

    /// <summary>
    /// Starts the program from its first scene and runs its start.
    /// </summary>
    public void Start()
    {
        Host.Scenes.Start();
        Host.Program.Run(Host.Program.k_startFrames);
    }

    public void Frames(int in_count)
    {
        Host.Program.Run(in_count);
    }

    /// <summary>
    /// One typed line of the host (a touch, `back`, or a button's message), then the frames the
    /// host runs after it.
    /// </summary>
    public void Send(string in_line)
    {
        Host.Program.Apply(in_line);
        Host.Program.Run(Host.Program.k_stepFrames);
    }

    /// <summary>
    /// Starts the program and answers its first question, the age gate, with one turn of the
    /// age carousel.
    /// </summary>
    public void StartPastTheAgeGate()
    {
        Start();
        Send("drag 540 960 340 960");
        Send("setAge");
    }

    /// <summary>
    /// The name of the active screen (flow state).
    /// </summary>
    public static string Screen
    {
        get
        {
            FlowState state = Host.Program.ActiveScreen();
            return state != null ? state.name : null;
        }
    }

    public static T Global<T>() where T : LordeRix.Service
    {
        return LordeRix.GlobalDirector.Service<T>();
    }

    public static T Local<T>() where T : LordeRix.Service
    {
        return LordeRix.LocalDirector.GetInstance().GetService<T>();
    }

    public static string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(m_console);
        if (Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
    }
}
