// Stand-in for the Unity engine: the members that the foil module, the example and the tests call; nothing renders or plays.
using System;using System.Collections.Generic;using System.Linq;using System.Reflection;
namespace UnityEngine{
public sealed class GameObject{public string name;bool active=true;public readonly Transform transform;internal readonly List<Component> components=new List<Component>();
public GameObject(string name){this.name=name;transform=AddComponent<Transform>();}
public T AddComponent<T>()where T:Component,new(){var component=new T{gameObject=this};components.Add(component);return component;}
public void SetActive(bool value){active=value;}
public bool activeInHierarchy=>active&&(transform.parent==null||transform.parent.gameObject.activeInHierarchy);}
public class Component{public GameObject gameObject;public Transform transform=>gameObject.transform;public string name=>gameObject.name;
// Calls the method, private too, on every component of the object, as the engine does.
public void SendMessage(string methodName){foreach(var component in gameObject.components.ToArray())component.GetType().GetMethod(methodName,BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic,null,Type.EmptyTypes,null)?.Invoke(component,null);}
public T[] GetComponentsInChildren<T>(bool includeInactive){var found=new List<T>();Collect(transform,includeInactive,found);return found.ToArray();}
static void Collect<T>(Transform at,bool includeInactive,List<T> found){if(!includeInactive&&!at.gameObject.activeInHierarchy)return;found.AddRange(at.gameObject.components.OfType<T>());foreach(var child in at.children)Collect(child,includeInactive,found);}}
/// <summary>
/// Position is a plain field here that ignores the parent, while Unity's position is in world space
/// and moves with the hierarchy.
/// </summary>
public sealed class Transform:Component{Transform up;internal readonly List<Transform> children=new List<Transform>();public Vector3 position;
public Transform parent{get=>up;set{up?.children.Remove(this);up=value;value?.children.Add(this);}}}
public class Behaviour:Component{public bool enabled=true;public bool isActiveAndEnabled=>enabled&&gameObject.activeInHierarchy;}
public class MonoBehaviour:Behaviour{}
public class Renderer:Component{public bool enabled=true;Dictionary<int,Color> block=new Dictionary<int,Color>();
// Copied both ways, so one block reused for many renderers leaves each its own values.
public void GetPropertyBlock(MaterialPropertyBlock properties){properties.colors=new Dictionary<int,Color>(block);}
public void SetPropertyBlock(MaterialPropertyBlock properties){block=new Dictionary<int,Color>(properties.colors);}}
public sealed class MeshRenderer:Renderer{}
public sealed class MaterialPropertyBlock{internal Dictionary<int,Color> colors=new Dictionary<int,Color>();public void SetColor(int id,Color value){colors[id]=value;}
// Unset reads as the material's own white.
public Color GetColor(int id)=>colors.TryGetValue(id,out var value)?value:Color.white;}
public static class Shader{static readonly Dictionary<string,int> ids=new Dictionary<string,int>();public static int PropertyToID(string name){if(!ids.TryGetValue(name,out var id))ids[name]=id=ids.Count+1;return id;}}
public sealed class Animation:Behaviour{public readonly Dictionary<string,AnimationState> states=new Dictionary<string,AnimationState>();public AnimationState this[string name]=>states.TryGetValue(name,out var state)?state:null;}
/// <summary>
/// normalizedTime changes only when set, whereas Unity advances it while the state plays.
/// </summary>
public sealed class AnimationState{public bool enabled;public float normalizedTime,speed=1,length;}
public struct Color{public float r,g,b,a;public Color(float r,float g,float b,float a){this.r=r;this.g=g;this.b=b;this.a=a;}public static Color white=>new Color(1,1,1,1);
public static Color Lerp(Color from,Color to,float t){t=Mathf.Clamp01(t);return new Color(from.r+(to.r-from.r)*t,from.g+(to.g-from.g)*t,from.b+(to.b-from.b)*t,from.a+(to.a-from.a)*t);}}
public struct Vector3{public float x,y,z;public Vector3(float x,float y,float z){this.x=x;this.y=y;this.z=z;}public float sqrMagnitude=>x*x+y*y+z*z;public static Vector3 operator-(Vector3 a,Vector3 b)=>new Vector3(a.x-b.x,a.y-b.y,a.z-b.z);}
public static class Mathf{public static float Clamp01(float value)=>value<0?0:value>1?1:value;public static float Max(float a,float b)=>a>b?a:b;
public static float Lerp(float a,float b,float t)=>a+(b-a)*Clamp01(t);
public static float InverseLerp(float a,float b,float value)=>a==b?0:Clamp01((value-a)/(b-a));
public static float SmoothStep(float from,float to,float t){t=Clamp01(t);t=t*t*(3-2*t);return from+(to-from)*t;}}
/// <summary>
/// These are writable fields, so the host sets the clock; in Unity they are read-only and advance
/// each frame.
/// </summary>
public static class Time{public static float time,unscaledTime;}
public static class Debug{public static void LogWarning(object message){Console.Error.WriteLine(message);}}}
