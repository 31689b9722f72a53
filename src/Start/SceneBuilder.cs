using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds scene objects in code the way the editor's scene data would: roots stay inactive while
/// their components and serialized fields are filled, and Activate wakes them all at the end.
/// </summary>
public static class SceneBuilder
{
    private static readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>A scene object; without a parent it is a root, inactive until Activate.</summary>
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent == null)
        {
            go.SetActive(false);
            if (active)
            {
                roots.Add(go);
            }
        }
        else
        {
            go.transform.SetParent(parent, false);
            go.SetActive(active);
        }
        return go;
    }

    /// <summary>Adds a component and sets its serialized fields by name: Add&lt;T&gt;(go, "field", value, ...).</summary>
    public static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        var component = go.AddComponent<T>();
        Set(component, fields);
        return component;
    }

    public static void Set(object target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
        {
            Engine.Set(target, (string)fields[i], fields[i + 1]);
        }
    }

    /// <summary>Fills a nested [Serializable] field (its class may be private): New(target, "field", "member", value, ...).</summary>
    public static object New(object target, string field, params object[] fields)
    {
        FieldInfo info = null;
        for (var t = target.GetType(); info == null && t != null; t = t.BaseType)
        {
            info = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
        var value = Activator.CreateInstance(info.FieldType, true);
        Set(value, fields);
        info.SetValue(target, value);
        return value;
    }

    public static Text Text(string name, Transform parent, string text = "", bool active = true)
    {
        var t = Obj(name, parent, active).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Button Button(string name, Transform parent, bool active = true)
    {
        var go = Obj(name, parent, active);
        go.AddComponent<Image>();
        return go.AddComponent<Button>();
    }

    /// <summary>Wakes every root built so far, in build order.</summary>
    public static void Activate()
    {
        foreach (var go in roots)
        {
            go.SetActive(true);
        }
        roots.Clear();
    }
}
