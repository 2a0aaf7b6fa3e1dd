// Stand-in for the game's part API: the members that the foil module, the example and the tests call; the host sets scene, clock and events.
using System;using System.Collections.Generic;using System.Linq;using System.Reflection;using UnityEngine;
public class KSPField:Attribute{public bool isPersistant,guiActive,guiActiveEditor;public string guiName,guiUnits,guiFormat;}
public abstract class UI_Control:Attribute{}
public class UI_ChooseOption:UI_Control{public string[] options,display;}
public class UI_FloatRange:UI_Control{public float minValue,maxValue,stepIncrement;}
public enum StartState{Editor,Flying}
public class BaseField{public FieldInfo FieldInfo;public bool guiActive,guiActiveEditor;public UI_Control uiControlEditor,uiControlFlight;}
public class BaseFieldList{readonly Dictionary<string,BaseField> fields=new Dictionary<string,BaseField>();
public BaseFieldList(object host){foreach(var field in host.GetType().GetFields(BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic)){var attribute=field.GetCustomAttribute<KSPField>();if(attribute!=null)fields[field.Name]=new BaseField{FieldInfo=field,guiActive=attribute.guiActive,guiActiveEditor=attribute.guiActiveEditor,uiControlEditor=field.GetCustomAttribute<UI_Control>(),uiControlFlight=field.GetCustomAttribute<UI_Control>()};}}
public BaseField this[string name]=>fields.TryGetValue(name,out var field)?field:null;}
public class PartModule:MonoBehaviour{public Part part;public bool isEnabled=true;BaseFieldList fields;public Vessel vessel=>part?.vessel;public BaseFieldList Fields=>fields??(fields=new BaseFieldList(this));public virtual void OnStart(StartState state){}}
/// <summary>
/// Nothing advances animTime in this stub, so it changes only when a caller sets it; the stock
/// module moves it as its animation plays.
/// </summary>
public class ModuleAnimateGeneric:PartModule{public string animationName;public float animTime;}
public class AvailablePart{public string name;}
public class Part:MonoBehaviour{public AvailablePart partInfo;public uint flightID;public Vessel vessel;public double skinTemperature;public readonly List<PartModule> Modules=new List<PartModule>();
public T AddModule<T>()where T:PartModule,new(){var module=gameObject.AddComponent<T>();module.part=this;Modules.Add(module);return module;}
public T FindModuleImplementing<T>()where T:class=>Modules.OfType<T>().FirstOrDefault();
public Transform FindModelTransform(string name)=>GetComponentsInChildren<Transform>(true).FirstOrDefault(found=>found.name==name);
public Animation[] FindModelAnimators(string clipName)=>GetComponentsInChildren<Animation>(true).Where(animation=>animation[clipName]!=null).ToArray();}
/// <summary>
/// LandedOrSplashed is a settable field here, whereas the game computes it from the vessel's
/// situation.
/// </summary>
public class Vessel{public readonly List<Part> parts=new List<Part>();public bool LandedOrSplashed;public double atmDensity;}
public static class HighLogic{public static bool LoadedSceneIsFlight;}
public static class Planetarium{static double universalTime;public static double GetUniversalTime()=>universalTime;public static void SetUniversalTime(double value){universalTime=value;}}
public class EventData<T>{readonly List<Action<T>> handlers=new List<Action<T>>();public void Add(Action<T> handler){handlers.Add(handler);}public void Remove(Action<T> handler){handlers.Remove(handler);}public void Fire(T data){foreach(var handler in handlers.ToArray())handler(data);}}
public static class GameEvents{public static readonly EventData<Vessel> onVesselWasModified=new EventData<Vessel>();}
