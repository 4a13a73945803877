using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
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
        Restart();
    }

    /// <summary>As a new run of the game: only what was saved under DataPath is kept.</summary>
    protected void Restart()
    {
        ResetStatics();
        Engine.Reset(DataPath);
    }

    public virtual void Dispose()
    {
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    static List<Action> restores;

    /// <summary>Puts every static field of the game and of the service stand-ins back as it was at
    /// start-up: the field itself, a list's or dictionary's entries, and a plain object's fields.</summary>
    static void ResetStatics()
    {
        if (restores == null)
        {
            restores = new List<Action>();
            foreach (Type type in typeof(SongList).Assembly.GetTypes().Concat(typeof(Engine).Assembly.GetTypes()))
            {
                if (type.Name.StartsWith("<") || type.ContainsGenericParameters || (type.Namespace ?? "").StartsWith("UnityEngine")) continue;
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsLiteral) restores.Add(Snapshot(field));
            }
        }
        foreach (Action restore in restores) restore();
    }

    static Action Snapshot(FieldInfo field)
    {
        object value = field.GetValue(null);
        Action restore = () => { if (!field.IsInitOnly) field.SetValue(null, value); };
        if (value is IDictionary dictionary)
        {
            var entries = dictionary.Keys.Cast<object>().Select(key => new DictionaryEntry(key, dictionary[key])).ToArray();
            return restore + (() => { dictionary.Clear(); foreach (DictionaryEntry entry in entries) dictionary[entry.Key] = entry.Value; });
        }
        if (value is IList list && !list.IsFixedSize)
        {
            object[] items = list.Cast<object>().ToArray();
            return restore + (() => { list.Clear(); foreach (object item in items) list.Add(item); });
        }
        if (value == null || value is UnityEngine.Object || value is Delegate || value is string || !value.GetType().IsClass) return restore;
        foreach (FieldInfo member in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            object memberValue = member.GetValue(value);
            restore += () => member.SetValue(value, memberValue);
        }
        return restore;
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
