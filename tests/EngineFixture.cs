/*
 * xUnit creates EngineFixture for the "engine" collection. The lock and the done flag make the
 * set-up run only on the first construction, even if it is constructed again.
 */
using UnityEngine;
using Xunit;

// One engine set-up per process: fresh data folder, package folder, 720 px screen, English.
public class EngineFixture
{
    static readonly object Gate = new object();
    static bool done;
    public EngineFixture()
    {
        lock (Gate)
        {
            if (done) return;
            done = true;
            // A GUID-named temp folder keeps saved data from earlier runs out of these tests.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "quiztests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Application.persistentDataPath);
            Application.dataPath = AppContext.BaseDirectory.TrimEnd('/');
            Screen.width = 720;
            Application.systemLanguage = SystemLanguage.English;
        }
    }
}

[CollectionDefinition("engine")]
public class EngineCollection : ICollectionFixture<EngineFixture> { }
