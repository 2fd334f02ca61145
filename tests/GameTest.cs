/*
 * Holds the base class that every job test derives from. The constructor resets the engine, makes
 * a fresh temp folder and points PERSISTENT_DATA_PATH at it. Dispose resets the engine again and
 * deletes that folder. Static helpers find the scene's objects with FindObjectOfType and read or
 * call private members by reflection, so tests drive the game through its own handlers. StartGame
 * has to run before a test uses Stage, UI or the other lookups, since Engine.Reset leaves an empty
 * world.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The tests share the engine's one world, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets an empty world, its own persistent data folder and no server; the scene is the
/// host's own.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Gets a new GUID-based folder for each test, so a user data file saved in one test is never
    /// loaded by the next.
    /// </summary>
    protected readonly string _dataPath;

    protected GameTest()
    {
        Engine.Reset();
        _dataPath = Path.Combine(Path.GetTempPath(), "bk-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(_dataPath);
        // The job tests expect BKUserData.xml in this folder.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", _dataPath);
        // Cleared here and again in Dispose, so a proxy set by one test never carries into
        // another.
        Environment.SetEnvironmentVariable("HTTP_PROXY", null);
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        Environment.SetEnvironmentVariable("HTTP_PROXY", null);
        Directory.Delete(_dataPath, true);
    }

    /// <summary>
    /// Each lookup runs again on every access, so after Engine.Reset and StartGame it finds the new
    /// scene's object, not a removed one.
    /// </summary>
    protected static BKStage Stage { get { return UnityEngine.Object.FindObjectOfType<BKStage>(); } }
    protected static BKUIManager UI { get { return UnityEngine.Object.FindObjectOfType<BKUIManager>(); } }
    protected static BKUserData UserData { get { return UnityEngine.Object.FindObjectOfType<BKUserData>(); } }
    protected static BKTable Table { get { return UnityEngine.Object.FindObjectOfType<BKTable>(); } }
    /// <summary>
    /// Follows the stage's selected defender, so the result changes when the player turns to
    /// another slot or buys one.
    /// </summary>
    protected static BKDefender Defender { get { return Get<GameObject>(Stage, "_selectDefender").GetComponent<BKDefender>(); } }
    /// <summary>
    /// Returns a copy of the list at the time of the call; foes created or removed later do not
    /// appear in it.
    /// </summary>
    protected static GameObject[] Foes { get { return Get<System.Collections.Generic.List<GameObject>>(Stage, "_foeList").ToArray(); } }

    protected static T Get<T>(object object_, string field_)
    {
        // A misspelled name makes Field return null, so GetValue throws NullReferenceException. A
        // wrong T throws InvalidCastException.
        return (T)Field(object_, field_).GetValue(object_);
    }

    protected static void Set(object object_, string field_, object value_)
    {
        Field(object_, field_).SetValue(object_, value_);
    }

    protected static object Call(object object_, string method_, params object[] arguments_)
    {
        // Looks the method up by name only, so an overloaded name throws AmbiguousMatchException.
        // An exception inside the method arrives wrapped in TargetInvocationException.
        return object_.GetType().GetMethod(method_, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(object_, arguments_);
    }

    static FieldInfo Field(object object_, string field_)
    {
        // Finds private fields declared on the object's own type; private fields of a base class
        // are not returned by GetField.
        return object_.GetType().GetField(field_, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
    }

    // Loads the scene and waits for the ready screen.
    protected static void StartGame(int seed_ = 1)
    {
        Host.LoadScene();
        // Seeding after the load makes later random choices, such as which foes a rush sends,
        // repeat from test to test.
        UnityEngine.Random.InitState(seed_);
        // The logo ends by about 4 s and the scenario by about 7.3 s (see Job01), so 8.5 s reaches
        // the ready screen with some margin.
        Host.Wait(8.5f);
    }

    // No rush or extra foes, so that only the foes a test sends come.
    protected static void QuietStages()
    {
        // Edits the loaded table rows in place, so it only lasts until the next Engine.Reset and
        // must follow StartGame.
        foreach (BKStageTable row in Table._stageTable.Values)
        {
            row._rushIntervalTime = 10000f;
            row._extraFoeCount = 0;
        }
    }

    protected static GameObject SendFoe(int code_, BKDirection direction_)
    {
        Call(Stage, "CreateFoe", code_, 1f, 1f, direction_);
        // Relies on CreateFoe appending the new foe to the end of _foeList.
        return Foes.Last();
    }

    // Runs frames until the condition holds, at most the given game time.
    protected static bool WaitFor(Func<bool> condition_, float seconds_)
    {
        // Each frame is 0.02 s of game time, so 1 s gives 50 frames. The condition is checked
        // before every frame and once more after the last.
        for (int i = 0; i < seconds_ / 0.02f; i++)
        {
            if (condition_())
                return true;
            Engine.RunFrame();
        }
        return condition_();
    }

    protected static string Text(int code_, int language_ = 0)
    {
        return ((BKTextTable)Table._textTable[code_])._text[language_];
    }

    protected static int Slot(int defenderCode_)
    {
        // First throws InvalidOperationException when no slot holds a defender with that code.
        return Get<System.Collections.Generic.Dictionary<int, GameObject>>(Stage, "_defenderList")
            .First(d => d.Value.GetComponent<BKDefender>().GetCode() == defenderCode_).Key;
    }

    // Turns the defender row to the slot of the given defender.
    protected static void ShowDefender(int defenderCode_)
    {
        while (Get<int>(Stage, "_currentDefenderSlot") > Slot(defenderCode_))
            Host.Press("OnDefenderSelectLeftClick");
        while (Get<int>(Stage, "_currentDefenderSlot") < Slot(defenderCode_))
            Host.Press("OnDefenderSelectRightClick");
    }

    protected static string CaptureOutput(Action action_)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action_();
        }
        finally
        {
            // Restored in finally, so a throwing action does not leave later tests writing into
            // this buffer.
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
