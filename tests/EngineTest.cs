using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine stand-in over a temp persistentDataPath, and the game's static
/// state (singletons, caches, preferences objects) as at start-up.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Directory.CreateDirectory(DataPath);
        ResetStatics(typeof(SongList).Assembly, null);
        ResetStatics(typeof(Engine).Assembly, "UnityEngine");
        Engine.Reset(DataPath);
    }

    public virtual void Dispose()
    {
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    /// <summary>Sets every static field back to its default and runs the type's initializer again.</summary>
    static void ResetStatics(Assembly assembly, string skippedNamespace)
    {
        foreach (Type type in assembly.GetTypes())
        {
            if (type.Name.StartsWith("<") || type.ContainsGenericParameters) continue;
            if (skippedNamespace != null && type.Namespace != null && type.Namespace.StartsWith(skippedNamespace)) continue;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, null);
            type.TypeInitializer?.Invoke(null, null);
        }
    }

    protected static void Frames(int count, float seconds = 1f / 60f) { Engine.RunFrames(count, seconds); }

    /// <summary>Runs frames until the condition holds (sleeping a little for real I/O); false past maxFrames.</summary>
    protected static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (condition()) return true;
            Engine.RunFrames(1);
            if (i % 10 == 0) Thread.Sleep(1);
        }
        return condition();
    }
}
