// Stand-in for the Unity engine: objects, components, behaviours, coroutines and plain physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;

    public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;

    // Takes effect at the end of the frame.
    public static void Destroy(GameObject obj) => Simulation.destroying.Add(obj);

    // Clones the GameObject with its components, their references to the original's components
    // pointing at the clone's, and puts the clone into play.
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Component
    {
        var source = original.gameObject;
        var copy = new GameObject(source.name + "(Clone)") { tag = source.tag };
        var clones = new Dictionary<object, object> { [source] = copy, [source.transform] = copy.transform };
        foreach (var component in source.components.Skip(1))
        {
            // MemberwiseClone copies only the fields themselves, so a clone shares non-component
            // objects such as a MeshRenderer's material with the original. Unity's Instantiate
            // copies such serialized data instead. Child objects are not cloned either.
            var clone = (Component)component.MemberwiseClone();
            clone.gameObject = copy;
            copy.components.Add(clone);
            clones[component] = clone;
        }
        foreach (var clone in copy.components)
            for (var type = clone.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.GetValue(clone) is object value && clones.TryGetValue(value, out var cloned)) field.SetValue(clone, cloned);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        Simulation.Objects.Add(copy);
        return (T)clones[original];
    }
}

public class GameObject : Object
{
    public string name, tag = "Untagged";
    public readonly Transform transform;
    internal readonly List<Component> components = new();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    Component AddComponent(Type type)
    {
        foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            if (!components.Any(required.type.IsInstanceOfType)) AddComponent(required.type);
        var component = (Component)Activator.CreateInstance(type);
        component.gameObject = this;
        components.Add(component);
        return component;
    }

    // Calls the method of that name, private ones too, on each enabled behaviour.
    public void SendMessage(string methodName, object value = null)
    {
        // A missing method is skipped silently here. Unity's default
        // SendMessageOptions.RequireReceiver logs an error when no component has the method.
        foreach (var behaviour in components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList()) behaviour.Call(methodName, value);
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public bool enabled = true;
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Transform : Component
{
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
    // Parents carry no pose here, so the local rotation is the rotation.
    public Transform parent;
    public Quaternion localRotation { get => rotation; set => rotation = value; }
    public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
}

public class Behaviour : Component { }

public class MonoBehaviour : Behaviour
{
    internal bool started;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var coroutine = new Coroutine { routine = routine, owner = this };
        Simulation.coroutines.Add(coroutine);
        coroutine.Step();
        return coroutine;
    }

    public void StopCoroutine(Coroutine routine) => routine.done = true;

    internal void Call(string methodName, object value = null)
    {
        var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
    }
}

public sealed class Coroutine
{
    internal IEnumerator routine;
    internal MonoBehaviour owner;
    internal bool done;
    internal int frame;
    internal double resumeAt;

    // Runs to the next yield: null resumes next frame, WaitForSeconds once that time has passed.
    internal void Step()
    {
        done = !routine.MoveNext();
        frame = Simulation.frame;
        resumeAt = Simulation.Now + (routine.Current is WaitForSeconds wait ? wait.seconds : 0);
    }
}

public sealed class WaitForSeconds(float seconds)
{
    internal readonly float seconds = seconds;
}

public sealed class SerializeField : Attribute { }

public sealed class RequireComponent(Type type) : Attribute
{
    internal readonly Type type = type;
}

public enum ForceMode { Acceleration, Impulse }

public enum RigidbodyConstraints { FreezeAll = 126 }

public static class Physics
{
    public static Vector3 gravity = new(0, -9.81f, 0);
}

/// <summary>
/// This stub has no gravity: bodies move only by their velocity. Unity's Rigidbody falls under
/// Physics.gravity by default.
/// </summary>
public class Rigidbody : Component
{
    public float mass = 1;
    public Vector3 velocity;
    public bool isKinematic;
    public RigidbodyConstraints constraints;

    public void AddForce(Vector3 force, ForceMode mode) =>
        velocity += mode == ForceMode.Impulse ? force * (1 / mass) : force * Time.deltaTime;
}

public class Collider : Component
{
    public bool isTrigger;
    // On the collider's object or its nearest parent with one.
    public Rigidbody attachedRigidbody => BodyOf(transform);
    static Rigidbody BodyOf(Transform t) => t == null ? null : t.GetComponent<Rigidbody>() ?? BodyOf(t.parent);
}

public class SphereCollider : Collider
{
    public float radius = 0.5f;
}

public class Collision
{
    public GameObject gameObject;
}

// Its ground is the plane y = 0.
public class CharacterController : Component
{
    public float height = 2;
    public bool isGrounded;

    public void Move(Vector3 motion)
    {
        var position = transform.position + motion;
        isGrounded = position.y <= 0;
        if (isGrounded) position.y = 0;
        transform.position = position;
    }
}
