// Does the game's part for the foil module: builds the vessel, loads name=value fields, starts, then steps a second a frame.
using System;using System.Globalization;using System.Linq;using CassiniReforged;using UnityEngine;
// An atmDensity above zero keeps the vessel from counting as airless, which blocks the start; the
// band names build the panels and group the printout.
HighLogic.LoadedSceneIsFlight=true;var vessel=new Vessel{atmDensity=1};var bands=new[]{"Cap","Nose","Shoulder","Lip","Aft"};
var probe=new GameObject("probe").AddComponent<Part>();probe.partInfo=new AvailablePart{name="CR.Huygens"};probe.flightID=1;probe.vessel=vessel;probe.skinTemperature=290;
var foil=new GameObject("CR_Huygens_CruiseFoil").transform;foil.parent=probe.transform;
// Five bands of sixteen make 80 panel renderers, from CR_FoilCap00 to CR_FoilAft15.
foreach(var band in bands)for(int number=0;number<16;number++)new GameObject($"CR_Foil{band}{number:00}").AddComponent<MeshRenderer>().transform.parent=foil;
// The hinge has the CR_Foil prefix but no band, so the printout never counts it.
new GameObject("CR_FoilHinge").AddComponent<MeshRenderer>().transform.parent=foil;
var boom=new GameObject("boom").AddComponent<Part>();boom.partInfo=new AvailablePart{name="CR.Boom"};boom.flightID=2;boom.vessel=vessel;boom.transform.position=new Vector3(0,2,0);
var deploy=boom.AddModule<ModuleAnimateGeneric>();deploy.animationName="deploy";vessel.parts.Add(probe);vessel.parts.Add(boom);
var module=probe.AddModule<ModuleHuygensFoilFade>();
// Split with a limit of two keeps any later '=' in the value, the invariant culture makes decimals
// use a dot, and every field is set before OnStart runs.
foreach(var argument in args){var pair=argument.Split('=',2);var field=module.Fields[pair[0]];if(field==null||pair.Length<2)Console.WriteLine($"skipped {argument}: the module has no such field");else field.FieldInfo.SetValue(module,Convert.ChangeType(pair[1],field.FieldInfo.FieldType,CultureInfo.InvariantCulture));}
module.OnStart(StartState.Flying);
var tint=Shader.PropertyToID("_Color");var properties=new MaterialPropertyBlock();var renderers=foil.GetComponentsInChildren<MeshRenderer>(true);
// Skin temperature climbs 3 K a second, reaching 590 K at UT 100, and the boom's animTime ramps
// from 0 at UT 100 to 1 at UT 130.
for(int ut=0;ut<=1000;ut++){Planetarium.SetUniversalTime(ut);Time.time=Time.unscaledTime=ut;probe.skinTemperature=290+3*ut;deploy.animTime=Mathf.InverseLerp(100,130,ut);module.SendMessage("LateUpdate");
// Tinted means a _Color other than the unset white.
if(ut%10==0)Console.WriteLine($"UT {ut} skin {probe.skinTemperature} K fade start {module.fadeStartUT}: "+string.Join(", ",bands.Select(band=>{var shown=renderers.Where(renderer=>renderer.enabled&&renderer.name.StartsWith("CR_Foil"+band)).ToList();return $"{band} {shown.Count} shown {shown.Count(renderer=>{renderer.GetPropertyBlock(properties);return !properties.GetColor(tint).Equals(Color.white);})} tinted";})));
if(module.foilGone){Console.WriteLine($"foilGone at UT {ut}");return;}}
Console.WriteLine("The foil was not shed within 1000 s.");
