// The host's part: builds the game's main scene in code, as Unity would load it from the scene
// file. Objects are named after the field they fill, so a typed command can name them. Art, sound
// and fonts are blank placeholders. Each area of the scene is built in its own file (Scene.*.cs).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class Scene
{
    /// <summary>The scene's root canvas; built inactive and activated at the end, so every Awake
    /// runs after the wiring, as when Unity loads a scene.</summary>
    public GameObject root;
    /// <summary>Inactive holder of the prefabs: they never run until instantiated.</summary>
    public GameObject prefabs;
    /// <summary>Components whose plain UI fields the area builders left empty get blank
    /// children named after the fields once every area is built.</summary>
    public List<Component> toFill = new List<Component>();

    public static Scene Build()
    {
        Scene scene = new Scene();
        scene.root = Make("Canvas", null, typeof(Canvas));
        scene.root.SetActive(false);
        scene.prefabs = new GameObject("Prefabs");
        scene.prefabs.SetActive(false);
        scene.BuildManagers();
        scene.BuildTower();
        scene.BuildHire();
        scene.BuildBattle();
        scene.BuildInventory();
        scene.BuildAfterBattle();
        scene.BuildEvents();
        scene.BuildTutorial();
        scene.BuildScreen();
        foreach (Component component in scene.toFill) Fill(component);
        scene.root.SetActive(true);
        return scene;
    }

    partial void BuildManagers();
    partial void BuildTower();
    partial void BuildHire();
    partial void BuildBattle();
    partial void BuildInventory();
    partial void BuildAfterBattle();
    partial void BuildEvents();
    partial void BuildTutorial();
    partial void BuildScreen();

    /// <summary>A UI object: a RectTransform child of parent with the given components.</summary>
    public static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent);
        foreach (Type type in components) go.AddComponent(type);
        return go;
    }

    public static T Make<T>(string name, Transform parent) where T : Component
    {
        return Make(name, parent, typeof(T)).GetComponent<T>();
    }

    /// <summary>A prefab: built under the inactive holder, so it never runs itself.</summary>
    public T Prefab<T>(string name) where T : Component
    {
        return Make<T>(name, prefabs.transform);
    }

    /// <summary>Fills every plain UI field of the component that is still empty with a child
    /// named after the field: GameObject, Transform, RectTransform, Text, Image, Button,
    /// InputField, Toggle, AudioSource. A GameObject field named "...Button" gets a Button. Empty
    /// arrays, lists and strings are given as Unity's serializer gives them.</summary>
    public static T Fill<T>(T component) where T : Component
    {
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
            object value = field.GetValue(component);
            if (value is UnityEngine.Object && (UnityEngine.Object)value != null) continue;
            Type type = field.FieldType;
            GameObject child;
            if (type == typeof(GameObject))
            {
                child = field.Name.EndsWith("Button") ? Make(field.Name, component.transform, typeof(Image), typeof(Button)) : Make(field.Name, component.transform);
                field.SetValue(component, child);
            }
            else if (type == typeof(Transform) || type == typeof(RectTransform))
                field.SetValue(component, Make(field.Name, component.transform).transform);
            else if (type == typeof(Text) || type == typeof(Image) || type == typeof(InputField) || type == typeof(Toggle) || type == typeof(AudioSource))
                field.SetValue(component, Make(field.Name, component.transform, type).GetComponent(type));
            else if (type == typeof(Button))
                field.SetValue(component, Make(field.Name, component.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        }
        return Serialized(component);
    }

    /// <summary>What Unity's serializer gives a component: empty arrays and lists, "" for strings.</summary>
    static T Serialized<T>(T component) where T : Component
    {
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type type = field.FieldType;
            if (field.GetValue(component) != null || field.IsInitOnly) continue;
            if (type.IsArray) field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
            else if (type == typeof(string)) field.SetValue(component, "");
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) field.SetValue(component, Activator.CreateInstance(type));
        }
        return component;
    }

    /// <summary>Binds the button on the object (adding one when missing) to a public method the
    /// game offers it, as the scene file's onClick entries do.</summary>
    public static Button Bind(Component target, UnityAction action)
    {
        return Bind(target.gameObject, action);
    }

    public static Button Bind(GameObject target, UnityAction action)
    {
        Button button = target.GetComponent<Button>() ?? target.AddComponent<Button>();
        button.onClick.AddListener(action);
        return button;
    }
}
