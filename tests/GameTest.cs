using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the host builds it, on a fresh data folder, with the song server on a free
/// loopback port serving a copy of its catalogue. Frames are stepped as fast as they run.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string Data = Directory.CreateTempSubdirectory("musicgame-data").FullName;
    protected readonly string Catalogue = Directory.CreateTempSubdirectory("musicgame-catalogue").FullName;
    protected readonly SongServer Server;

    protected GameTest()
    {
        foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Catalogue"), "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(Catalogue, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "Catalogue"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Server = new SongServer(port, Catalogue);
        Server.Start();
        foreach (var field in typeof(IronSourceEvents).GetFields()) field.SetValue(null, null);
        GameSetting.TimesPlay = 0;
        GameSetting.EndlessMode = false;
        GameSetting.PosGenPrevious = 0;
    }

    public void Dispose()
    {
        Server.Stop();
        Directory.Delete(Data, true);
        Directory.Delete(Catalogue, true);
    }

    /// <summary>A player past the tutorial and the unlock panel, as the default profile otherwise.</summary>
    protected void Returning(Action<UserData> change = null)
    {
        var user = JsonConvert.DeserializeObject<UserData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Data/UserData.json")));
        user.passedtutorial = user.passedunlook = true;
        change?.Invoke(user);
        File.WriteAllText(Path.Combine(Data, "UserData.json"), JsonConvert.SerializeObject(user));
    }

    protected void Start(Action<Settings> change = null)
    {
        var settings = new Settings { DataFolder = Data, ServerUrl = Server.Url };
        change?.Invoke(settings);
        SceneBuilder.Build(settings);
    }

    protected static UserData User => Singleton<DataManager>.Instance._UserData;
    protected static PianoController Piano => Singleton<PianoController>.Instance;
    protected static SceneUI Screen => Singleton<GameController>.Instance._SceneUI;

    protected static void Wait(float seconds) => Commands.Run("wait " + seconds);

    protected static void Do(string command) => Assert.Equal(string.Empty, Commands.Run(command));

    protected static string Show() => Commands.Run("show");

    /// <summary>
    /// Steps frames until done holds, for at most the given game seconds and 20 s of clock. Paced, the
    /// frames follow the clock as in the host, so that a download or file read that done waits on keeps up.
    /// </summary>
    protected static void Until(Func<bool> done, float seconds = 30, bool paced = false)
    {
        var clock = Stopwatch.StartNew();
        for (int frame = 0; !done(); frame++)
        {
            Assert.True(frame < seconds / Engine.FrameTime && clock.Elapsed.TotalSeconds < 20, "timed out");
            Engine.Step();
            if (paced) Thread.Sleep(Math.Max(0, (int)((frame + 1) * Engine.FrameTime * 1000 - clock.ElapsedMilliseconds)));
            else if (frame % 10 == 0) Thread.Sleep(1);
        }
    }

    /// <summary>Starts Just Be from the menu, lets every note fall, declines the revive and goes back to the menu.</summary>
    protected static void LoseJustBeAndReturnToTheMenu()
    {
        Do("click JustBe/SongPlay");
        Until(() => Screen == SceneUI.Game && Piano.panelRewind.activeSelf);
        Do("click btnCloseRewind");
        Until(() => Piano.panelGameover.activeSelf);
        Do("click btnMenu");
        Wait(0.1f);
    }

    /// <summary>The text shown at a path, or null.</summary>
    protected static string Text(string path) => Commands.Find<UnityEngine.UI.Text>(path)?.text;

    /// <summary>
    /// Plays with a finger that keeps the bar under the lowest falling note (skipping `miss` notes
    /// first), until until() holds.
    /// </summary>
    protected static void Play(Func<bool> until, float seconds = 60, Func<GameObject, bool> miss = null)
    {
        var bar = Piano.BlockBarObj.transform;
        var camera = Camera.main;
        float Pixel(float worldX) => Screen0 + (worldX - camera.transform.position.x) * UnityEngine.Screen.height / (2 * camera.orthographicSize);
        bool touching = false;
        Until(() =>
        {
            var lowest = GameObject.FindGameObjectsWithTag("Node").Where(n => n.transform.position.y < 6.8f && (miss is null || !miss(n)))
                .OrderBy(n => n.transform.position.y).FirstOrDefault();
            if (lowest is not null && Piano.BlockBarObj.activeInHierarchy)
            {
                if (!touching) Input.Touch(Pixel(bar.position.x), 300);
                else Input.Touch(Pixel((lowest.transform.position.x + 0.84f) / 1.3f), 300);
                touching = true;
            }
            return until();
        }, seconds);
        Input.Release();
    }

    static float Screen0 => UnityEngine.Screen.width / 2f;
}
