/*
 * Shortcuts for the scene builders: each makes a named GameObject, optionally parented and
 * inactive, and adds one UI or engine component to it. Inspector.Set fills fields that the
 * components keep private.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>Helpers for the scene builders: each object is named after the field that holds it.</summary>
public static class Build
{
    public static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // Passing false keeps the local transform, so positions set later are relative to the
        // parent.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        // An object built inactive still gets its component, but it stays hidden until some code
        // activates it.
        go.SetActive(active);
        return go;
    }

    public static T Comp<T>(string name, GameObject parent = null, bool active = true) where T : Component =>
        Obj(name, parent, active).AddComponent<T>();

    public static TextMeshProUGUI Tmp(string name, GameObject parent, string text = "", bool active = true)
    {
        var t = Comp<TextMeshProUGUI>(name, parent, active);
        t.text = text;
        return t;
    }

    public static Text Txt(string name, GameObject parent)
    {
        return Comp<Text>(name, parent);
    }

    public static Image Img(string name, GameObject parent, string sprite = null, bool active = true)
    {
        var image = Comp<Image>(name, parent, active);
        // The sprite is made from a plain name, and that name is what the show command prints in
        // brackets.
        if (sprite != null) image.sprite = new Sprite(sprite);
        return image;
    }

    public static Button Btn(string name, GameObject parent, UnityAction onClick, bool active = true)
    {
        var button = Comp<Button>(name, parent, active);
        // A null action leaves the button with no listener. Some builders add a listener
        // themselves afterwards.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    public static TMP_InputField Input(string name, GameObject parent)
    {
        return Comp<TMP_InputField>(name, parent);
    }

    /// <summary>
    /// Names run from 0, so Sprites("flag", 5) gives flag0 to flag4.
    /// </summary>
    public static Sprite[] Sprites(string prefix, int count) =>
        Enumerable.Range(0, count).Select(i => new Sprite(prefix + i)).ToArray();
}

/// <summary>Sets a private [SerializeField] field, as the Inspector does.</summary>
public static class Inspector
{
    /// <summary>
    /// Both public and non-public instance fields are searched. An unknown name makes GetField
    /// return null, so SetValue then throws.
    /// </summary>
    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
            .SetValue(target, value);
}
