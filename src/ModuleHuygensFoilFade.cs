/*
 * A Kerbal Space Program part module that greys out and then hides a set of foil panels on its
 * part once a trigger fires in flight. LateUpdate waits for the trigger and records the start in
 * universal time. The trigger is either the part's skin temperature in atmosphere or an animation
 * on a matching part reaching a progress fraction. Elapsed time over the fade duration gives a 0
 * to 1 age, and each panel tints and disappears at its own staggered point. Another instance of
 * this module can use HasReleased as its own trigger.
 */
using System.Collections.Generic;
using UnityEngine;
namespace CassiniReforged{
public sealed class ModuleHuygensFoilFade:PartModule{
/// <summary>
/// Only renderers named "CR_Foil", then a band, then a two-digit number from 00 to 15 become
/// panels, so "CR_FoilNose03" is band "Nose", number 3. The band sets the age window for release,
/// and Cap panels release at age 0. Unknown bands or numbers return null and are skipped.
/// </summary>
private sealed class Panel{public MeshRenderer Renderer;public float ReleaseAt;public string Band;public static Panel FromRenderer(MeshRenderer renderer){var name=renderer.transform.name;if(!name.StartsWith("CR_Foil",System.StringComparison.Ordinal)||name.Length<"CR_Foil".Length+3)return null;int number;if(!int.TryParse(name.Substring(name.Length-2),out number)||number<0||number>=16)return null;var band=name.Substring("CR_Foil".Length,name.Length-"CR_Foil".Length-2);float start;float end;switch(band){case "Cap":start=0;end=0;break;case "Nose":start=.04f;end=.62f;break;case "Shoulder":start=.16f;end=.84f;break;case "Lip":start=.30f;end=.96f;break;case "Aft":start=.44f;end=1;break;default:return null;}
// Scatter release across the full band without true randomness.
var ordinal=((number*7)%16)/15f;
// Since 7 and 16 share no factor, numbers 0 to 15 map to distinct ordinals. For example, number 3
// gives (21%16)/15 = 0.333, so a Nose panel releases at about 0.04+0.58*0.333 = 0.233.
return new Panel{Renderer=renderer,Band=band,ReleaseAt=Mathf.Lerp(start,end,ordinal)};}}
[KSPField]public string foilTransform="CR_Huygens_CruiseFoil";
[KSPField(isPersistant=true)]public bool foilGone;
[KSPField(isPersistant=true)]public bool sheddingEnabled=true;
/// <summary>
/// While non-negative, age is frozen at this time instead of now.
/// </summary>
[KSPField(isPersistant=true)]public double pausedUT=-1;
[KSPField(isPersistant=true,guiActive=true,guiActiveEditor=true,guiName="Foil trigger"),UI_ChooseOption(options=new[]{"Part","Temperature","Off"},display=new[]{"Part process","Temperature","None"})]public string triggerMode="Part";
[KSPField]public string triggerAnimation="";
[KSPField]public string triggerPart="";
[KSPField]public float triggerProgress=.5f;
[KSPField(isPersistant=true,guiActiveEditor=true,guiName="Foil release temperature",guiUnits=" K",guiFormat="F0"),UI_FloatRange(minValue=200,maxValue=2400,stepIncrement=10)]public float triggerTemperature=350;
[KSPField(isPersistant=true,guiActiveEditor=true,guiName="Foil fade duration",guiUnits=" s",guiFormat="F0"),UI_FloatRange(minValue=1,maxValue=600,stepIncrement=1)]public float animationDuration=120;
/// <summary>
/// A negative value means the fade has not started.
/// </summary>
[KSPField(isPersistant=true)]public double fadeStartUT=-1;
[KSPField]public string triggerFoilBand="";
const float TintDurationFraction=.08f;
static readonly int Tint=Shader.PropertyToID("_Color");
static readonly Color SpentFoilTint=new Color(.58f,.62f,.72f,1);
Transform foil;List<Panel> panels;MaterialPropertyBlock properties;bool finalVisualApplied;
Part animationSource;ModuleHuygensFoilFade sourceFoil;Animation[] animators;float[] expectedEnds;ModuleAnimateGeneric stockAnimation;float nextLookup;bool subscribed;
public override void OnStart(StartState state){base.OnStart(state);
// This shifts the start forward by the paused gap, so a restored fade resumes at the same age.
if(HighLogic.LoadedSceneIsFlight&&pausedUT>=0&&fadeStartUT>=0){fadeStartUT+=Planetarium.GetUniversalTime()-pausedUT;pausedUT=-1;sheddingEnabled=true;}
// Migrate older saves that stored EITHER before the mode was exposed.
bool hasPartAnimation=!string.IsNullOrEmpty(triggerAnimation);if(!sheddingEnabled)triggerMode="Off";else if(triggerMode=="Either"||(triggerMode=="Part"&&!hasPartAnimation))triggerMode=hasPartAnimation?"Part":"Temperature";sheddingEnabled=true;
// Without an animation name, the "Part" option is removed from both the editor and flight
// choosers.
if(!hasPartAnimation)foreach(var control in new UI_Control[]{Fields["triggerMode"].uiControlEditor,Fields["triggerMode"].uiControlFlight})if(control is UI_ChooseOption options){options.options=new[]{"Temperature","Off"};options.display=new[]{"Temperature","None"};}
UpdateControls();
// The subscription is made only when an animation trigger exists, and OnDestroy removes it.
if(HighLogic.LoadedSceneIsFlight&&!string.IsNullOrEmpty(triggerAnimation)&&!subscribed){GameEvents.onVesselWasModified.Add(OnVesselModified);subscribed=true;}}
/// <summary>
/// The trigger chooser is hidden once the fade has started or the foil is gone.
/// </summary>
void UpdateControls(){bool visible=fadeStartUT<0&&!foilGone;Fields["triggerMode"].guiActive=visible;Fields["triggerMode"].guiActiveEditor=visible;}
void OnDestroy(){if(subscribed)GameEvents.onVesselWasModified.Remove(OnVesselModified);}
/// <summary>
/// Clearing the cached source and the timer forces a fresh lookup on the next AnimationReached
/// call.
/// </summary>
void OnVesselModified(Vessel changed){if(changed==vessel||(animationSource!=null&&changed==animationSource.vessel)){animationSource=null;nextLookup=0;}}
Part FindAnimationSource(){
// An empty name or "self" uses this part. Otherwise the name is matched as given and with
// underscores read as dots, the nearest match on this vessel is taken, and a tie goes to the lower
// flightID.
if(string.IsNullOrEmpty(triggerPart)||triggerPart=="self")return part;
var requestedAlias=triggerPart.Replace('_','.');Vector3 sourcePosition=part.transform.position;Part match=null;float best=float.PositiveInfinity;
foreach(var candidate in vessel.parts){if(candidate==null||candidate.vessel!=vessel||candidate.partInfo==null)continue;var candidateName=candidate.partInfo.name;if(candidateName!=triggerPart&&candidateName!=requestedAlias)continue;var distance=(candidate.transform.position-sourcePosition).sqrMagnitude;if(distance<best||(distance==best&&match!=null&&candidate.flightID<match.flightID)){best=distance;match=candidate;}}
return match;}
/// <summary>
/// A progress value outside 0 to 1, including NaN, never triggers.
/// </summary>
bool AnimationReached(){if(!(triggerProgress>=0&&triggerProgress<=1))return false;
// Re-resolve the requested source every half second so restored saves or
// split vessels recover naturally without a per-frame part scan.
if(Time.unscaledTime>=nextLookup||(animationSource!=null&&animationSource.vessel!=vessel)){nextLookup=Time.unscaledTime+.5f;var source=FindAnimationSource();if(source!=animationSource){animationSource=source;stockAnimation=null;sourceFoil=null;if(source!=null){if(triggerAnimation=="foilRelease")sourceFoil=source.FindModuleImplementing<ModuleHuygensFoilFade>();animators=triggerAnimation=="foilRelease"?new Animation[0]:source.FindModelAnimators(triggerAnimation);expectedEnds=new float[animators.Length];foreach(var module in source.Modules)if(module is ModuleAnimateGeneric generic&&generic.animationName==triggerAnimation){stockAnimation=generic;break;}}}}
if(animationSource==null)return false;
// In this mode, the progress value is the fraction of the other module's panels in the requested
// band that have released. The module never triggers on itself.
if(triggerAnimation=="foilRelease") return sourceFoil!=null&&sourceFoil!=this&&sourceFoil.HasReleased(triggerFoilBand,triggerProgress);
// An animTime of zero is ignored, so an unplayed stock animation never satisfies a threshold of 0.
if(stockAnimation!=null&&stockAnimation.animTime>0&&stockAnimation.animTime>=triggerProgress)return true;
// While a state plays, its end time is predicted; for example, normalizedTime 0.4, length 10 and
// speed 2 give an end at now+3 s. If the state has stopped and that time has passed, the animation
// counts as reached even if it ended between checks.
for(int i=0;i<animators.Length;i++){var animation=animators[i];if(animation==null||!animation.isActiveAndEnabled){expectedEnds[i]=0;continue;}var state=animation[triggerAnimation];if(state==null)continue;
// A value already reached during a scene load is only live if enabled.
if(state.enabled) {if(state.normalizedTime>=triggerProgress)return true;expectedEnds[i]=state.speed>0&&state.length>0?Time.time+(1-state.normalizedTime)*state.length/state.speed:0;} else {bool finished=expectedEnds[i]>0&&Time.time+.00001f>=expectedEnds[i];expectedEnds[i]=0;if(finished)return true;}}
return false;}
bool HasReleased(string band,float threshold){
if(!isEnabled||foil==null||!foil.gameObject.activeInHierarchy||panels==null||(!foilGone&&fadeStartUT<0))return false;
// An empty band counts every panel.
int count=0,released=0;float age01=foilGone?1:Mathf.Clamp01((float)(((pausedUT>=0?pausedUT:Planetarium.GetUniversalTime())-fadeStartUT)/Mathf.Max(1,animationDuration)));foreach(var panel in panels){if(!string.IsNullOrEmpty(band)&&panel.Band!=band)continue;count++;if(age01>=panel.ReleaseAt)released++;}
// With 16 panels and a threshold of 0.5, at least 8 must be released. Zero released panels, or a
// band with no panels, never counts.
return released>0&&released>=threshold*count;}
/// <summary>
/// The "Off" mode falls through and returns false.
/// </summary>
bool ShouldTrigger(){bool temperature=!vessel.LandedOrSplashed&&vessel.atmDensity>0&&part.skinTemperature>=triggerTemperature;if(triggerMode=="Temperature")return temperature;return triggerMode=="Part"&&!string.IsNullOrEmpty(triggerAnimation)&&AnimationReached();}
/// <summary>
/// Once the final visual is applied, the method does no more work. The trigger is only polled until
/// the start time is set.
/// </summary>
void LateUpdate(){if(!HighLogic.LoadedSceneIsFlight||!isEnabled||finalVisualApplied||part==null)return;if(foil==null)foil=part.FindModelTransform(foilTransform);if(foil==null||!foil.gameObject.activeInHierarchy)return;double now=Planetarium.GetUniversalTime();if(!foilGone&&fadeStartUT<0){if(vessel==null)return;if(!ShouldTrigger())return;fadeStartUT=now;UpdateControls();}
// Panels are built once, including those on inactive children.
if(panels==null){panels=new List<Panel>();properties=new MaterialPropertyBlock();foreach(var renderer in foil.GetComponentsInChildren<MeshRenderer>(true)){var panel=Panel.FromRenderer(renderer);if(panel!=null)panels.Add(panel);}
if(panels.Count==0)Debug.LogWarning("[CassiniReforged] No releasable Huygens foil panels found.");}
// With a duration of 120 s and 60 s elapsed, the age is 0.5. The Max call keeps the divisor at
// least 1.
float age=foilGone?1:Mathf.Clamp01((float)(((pausedUT>=0?pausedUT:now)-fadeStartUT)/Mathf.Max(1,animationDuration)));
// Reaching the end hides every panel and persists foilGone.
if(age>=1){foilGone=true;foreach(var panel in panels)panel.Renderer.enabled=false;finalVisualApplied=true;return;}
foreach(var panel in panels)AnimatePanel(panel,age);}
void AnimatePanel(Panel panel,float progress){if(!panel.Renderer.enabled)return;
if(progress>=panel.ReleaseAt){panel.Renderer.enabled=false;return;}
// Tinting runs over the last 0.08 of age before release and is smoothed, so a panel releasing at
// 0.233 starts tinting at 0.153. Reading the block first keeps any other properties it holds.
float tintStart=Mathf.Max(0,panel.ReleaseAt-TintDurationFraction);if(progress<=tintStart)return;float fraction=Mathf.SmoothStep(0,1,Mathf.InverseLerp(tintStart,panel.ReleaseAt,progress));panel.Renderer.GetPropertyBlock(properties);properties.SetColor(Tint,Color.Lerp(Color.white,SpentFoilTint,fraction));panel.Renderer.SetPropertyBlock(properties);}}
}
