using System.Linq;using CassiniReforged;using UnityEngine;using Xunit;
// One class: the stand-ins' scene, clock and events are static.
public class FoilTests{
/// <summary>
/// xUnit creates the class anew for every test, so each one starts in the flight scene.
/// </summary>
public FoilTests(){HighLogic.LoadedSceneIsFlight=true;}
/// <summary>A part whose foil holds bands Cap, Nose and Aft and two renderers that break the naming rule.</summary>
static ModuleHuygensFoilFade Build(Vessel vessel=null,string name="CR.Probe",float distance=0){vessel=vessel??new Vessel{atmDensity=1};var part=new GameObject(name).AddComponent<Part>();part.partInfo=new AvailablePart{name=name};part.vessel=vessel;part.transform.position=new Vector3(distance,0,0);vessel.parts.Add(part);
var foil=new GameObject("CR_Huygens_CruiseFoil").transform;foil.parent=part.transform;
// Forty-eight panels plus CR_FoilNose16, past the 00 to 15 range, and CR_FoilFin00, of no listed
// band, make 50 renderers.
foreach(var panel in new[]{"Cap","Nose","Aft"}.SelectMany(band=>Enumerable.Range(0,16).Select(number=>$"CR_Foil{band}{number:00}")).Concat(new[]{"CR_FoilNose16","CR_FoilFin00"}))new GameObject(panel).AddComponent<MeshRenderer>().transform.parent=foil;
return part.AddModule<ModuleHuygensFoilFade>();}
static void Frame(double ut,params ModuleHuygensFoilFade[] modules){Planetarium.SetUniversalTime(ut);Time.time=Time.unscaledTime=(float)ut;foreach(var module in modules)module.SendMessage("LateUpdate");}
static string[] Shown(ModuleHuygensFoilFade module)=>module.part.GetComponentsInChildren<MeshRenderer>(true).Where(renderer=>renderer.enabled).Select(renderer=>renderer.name).ToArray();
static bool Tinted(ModuleHuygensFoilFade module,string panel){var properties=new MaterialPropertyBlock();module.part.FindModelTransform(panel).GetComponentsInChildren<MeshRenderer>(true)[0].GetPropertyBlock(properties);return !properties.GetColor(Shader.PropertyToID("_Color")).Equals(Color.white);}

[Fact]public void HeatInAtmosphereShedsTheFoilBandByBand(){var module=Build();module.triggerTemperature=400;module.animationDuration=100;module.part.skinTemperature=399;module.OnStart(StartState.Flying);
Frame(10,module);Assert.Equal(-1,module.fadeStartUT);
// Reaching exactly the 400 K trigger, after 399 K did not, starts the fade at UT 20 and drops the
// whole Cap band at once.
module.part.skinTemperature=400;Frame(20,module);Assert.Equal(20,module.fadeStartUT);Assert.DoesNotContain(Shown(module),panel=>panel.StartsWith("CR_FoilCap"));
// Nose01 releases at .3107 of the fade, UT 51.07, and tints from .2307, UT 43.07.
Frame(43,module);Assert.False(Tinted(module,"CR_FoilNose01"));
// At UT 47, Nose01 is inside its tint window but not yet released, while Aft00 is still untinted.
Frame(47,module);Assert.True(Tinted(module,"CR_FoilNose01"));Assert.False(Tinted(module,"CR_FoilAft00"));Assert.Contains("CR_FoilNose01",Shown(module));
Frame(52,module);Assert.DoesNotContain("CR_FoilNose01",Shown(module));Assert.False(module.foilGone);
// UT 120 is the fade start plus animationDuration 100, and only the two off-pattern renderers
// remain.
Frame(120,module);Assert.True(module.foilGone);Assert.Equal(new[]{"CR_FoilNose16","CR_FoilFin00"},Shown(module));
// Index 0 is CR_FoilCap00, the first child added, and turning it back on is not undone at UT 121.
module.part.GetComponentsInChildren<MeshRenderer>(true)[0].enabled=true;Frame(121,module);Assert.Equal(3,Shown(module).Length);}
[Fact]public void LandedAirlessOrOffNeverStarts(){var off=Build();off.triggerMode="Off";
// 2000 K is above the 1000 K that fires elsewhere, yet landed, zero atmDensity and mode Off all
// keep 50 renderers shown.
foreach(var module in new[]{Build(new Vessel{atmDensity=1,LandedOrSplashed=true}),Build(new Vessel()),off}){module.part.skinTemperature=2000;module.OnStart(StartState.Flying);Frame(10,module);Assert.Equal(50,Shown(module).Length);}}
[Fact]public void StockAnimationOfTheNearestMatchingPartFires(){var module=Build();var far=Build(module.vessel,"CR.Boom",9).part.AddModule<ModuleAnimateGeneric>();var near=Build(module.vessel,"CR.Boom",3).part.AddModule<ModuleAnimateGeneric>();
// triggerPart uses an underscore where the part name has a dot; the far boom at 9 units has
// finished, and the near one at 3 units has not.
far.animationName=near.animationName=module.triggerAnimation="deploy";module.triggerPart="CR_Boom";module.triggerProgress=0;far.animTime=1;module.OnStart(StartState.Flying);
// Neither frame fires, because the finished far boom is passed over for the nearer one, and near
// at .1 with triggerProgress -.1 does not count.
Frame(1,module);near.animTime=.1f;module.triggerProgress=-.1f;Frame(2,module);Assert.Equal(-1,module.fadeStartUT);
module.triggerProgress=0;Frame(3,module);Assert.Equal(3,module.fadeStartUT);}
[Fact]public void UnityAnimationFiresPlayingPastProgressOrStoppedAfterItsEnd(){var playing=Build();var stopped=Build();var states=new[]{playing,stopped}.Select(module=>{var state=new AnimationState{enabled=true,normalizedTime=.3f,length=10};var animation=new GameObject("model").AddComponent<Animation>();animation.transform.parent=module.part.transform;animation.states["spin"]=state;module.triggerAnimation="spin";module.OnStart(StartState.Flying);return state;}).ToArray();
// At UT 100 the predicted end is UT 107: stopping before it is not finishing.
Frame(100,playing,stopped);states[0].normalizedTime=.5f;states[1].enabled=false;Frame(103,playing,stopped);Assert.Equal(103,playing.fadeStartUT);Assert.Equal(-1,stopped.fadeStartUT);
// UT 112 lies past both the UT 107 end seen at UT 100 and the UT 111 end that .3 of 10 s gives at
// UT 104, so this stop counts as finishing.
states[1].enabled=true;Frame(104,stopped);states[1].enabled=false;Frame(112,stopped);Assert.Equal(112,stopped.fadeStartUT);}
[Fact]public void ChainedFoilFiresOnceTheSourceReleasedItsShare(){var source=Build();var nose=Build(source.vessel,"CR.Nose");var all=Build(source.vessel,"CR.All");source.animationDuration=100;source.part.skinTemperature=1000;
foreach(var module in new[]{nose,all}){module.triggerAnimation="foilRelease";module.triggerPart="CR_Probe";module.triggerProgress=.25f;}nose.triggerFoilBand="Nose";
foreach(var module in new[]{source,nose,all})module.OnStart(StartState.Flying);
// The 16 Cap panels are a quarter of all at once; the fade starts at UT 1, so four Nose panels are gone by .156, UT 16.6.
Frame(0,nose,all);Frame(1,source,nose,all);Assert.Equal(1,all.fadeStartUT);
// The release passes a quarter at UT 16.6, so nose fires at UT 17, not UT 16.
Frame(16,source,nose,all);Assert.Equal(-1,nose.fadeStartUT);Frame(17,source,nose,all);Assert.Equal(17,nose.fadeStartUT);}
[Fact]public void ControlsOfferOnlyWhatCanFireAndHideOnceTheFadeBegins(){var module=Build();module.OnStart(StartState.Flying);var selector=module.Fields["triggerMode"];
Assert.Equal("Temperature",module.triggerMode);foreach(var control in new[]{selector.uiControlEditor,selector.uiControlFlight})Assert.Equal(new[]{"Temperature","Off"},((UI_ChooseOption)control).options);Assert.True(selector.guiActive&&selector.guiActiveEditor);
module.part.skinTemperature=1000;Frame(1,module);Assert.False(selector.guiActive||selector.guiActiveEditor);}
[Fact]public void OlderSavesLoadAsTheyWere(){var either=Build();either.triggerMode="Either";var eitherPart=Build();eitherPart.triggerMode="Either";eitherPart.triggerAnimation="deploy";var disabled=Build();disabled.sheddingEnabled=false;
var paused=Build();paused.fadeStartUT=1000;paused.pausedUT=1030;var gone=Build();gone.foilGone=true;gone.fadeStartUT=1490;
Planetarium.SetUniversalTime(1500);foreach(var module in new[]{either,eitherPart,disabled,paused,gone})module.OnStart(StartState.Flying);
// 1500 minus the 30 s already faded gives 1470, so the fade resumes where it paused.
Assert.Equal(new[]{"Temperature","Part","Off"},new[]{either.triggerMode,eitherPart.triggerMode,disabled.triggerMode});Assert.Equal(1470,paused.fadeStartUT);
// The saved foilGone hides the panels at once, leaving the two off-pattern renderers.
Frame(1500,gone);Assert.Equal(2,Shown(gone).Length);}
[Fact]public void VesselChangeLooksTheSourceUpOnTheNextFrameUntilDestroyed(){var listening=Build();var destroyed=Build(listening.vessel,"CR.Other");
foreach(var module in new[]{listening,destroyed}){module.triggerAnimation="deploy";module.triggerPart="CR_Boom";module.OnStart(StartState.Flying);}
Frame(1,listening,destroyed);destroyed.SendMessage("OnDestroy");var boom=Build(listening.vessel,"CR.Boom").part.AddModule<ModuleAnimateGeneric>();boom.animationName="deploy";boom.animTime=1;
// After the event, listening finds the new boom on the next frame, UT 1.1, while destroyed no
// longer reacts.
GameEvents.onVesselWasModified.Fire(listening.vessel);Frame(1.1,listening,destroyed);Assert.Equal(1.1,listening.fadeStartUT);Assert.Equal(-1,destroyed.fadeStartUT);}}
