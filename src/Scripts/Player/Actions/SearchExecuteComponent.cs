/*
 * Applies an attack's effects to the units its area finds on every frame of the stage, using the
 * splat and aim of a channel it shares with earlier steps. It either takes the channel from the
 * step before it or builds its own. Each Activate clears its record of hit units. OnStart places a
 * splat if none is showing, and Update grows the area by Type, drives the splat and queries the
 * targets. A unit gets OnImpact the first time it is found and OnStay on each frame after that.
 * Units of the caster's side and units already hit by an excluding component are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

// The attack itself: applies its effects to the units the area finds over the stage.
public class SearchExecuteComponent : SearchComponent{
    // How the area grows over the stage: Fixed stays whole, Regular grows from nothing, Reverse shrinks to nothing.
    public enum Type{
        Fixed,
        Regular,
        Reverse
    }
    public SearchExecuteComponent(SearchComponent previous, ActionEffect[] effects, SearchExecuteComponent[] exclusions, bool advancePhase, bool fade, Type type){
        // Reusing the previous step's channel lets channel, hold and execute steps draw on one
        // splat, offset and direction.
        Channel = previous.Channel;
        // Null arrays become empty, so the loops below need no null checks.
        this.effects = effects ?? new ActionEffect[0];
        this.exclusions = exclusions ?? new SearchExecuteComponent[0];
        this.advancePhase = advancePhase;
        this.fade = fade;
        this.type = type;
    }
    // Without a channel before it: places its own splat when its stage starts.
    public SearchExecuteComponent(Unit caster, ObjectPool<Splat> pool, ISearchArea area, ActionEffect[] effects, SearchExecuteComponent[] exclusions, float offsetScale, bool follow, bool advancePhase, bool fade, Type type)
        : this(new SearchChannelComponent(caster, pool, area, offsetScale, follow), effects, exclusions, advancePhase, fade, type){
    }
    public override void Activate(Vector3 position, Vector3 direction){
        base.Activate(position, direction);
        // Hits are cleared on each activation, so a unit struck by the last cast can be struck
        // again.
        hits.Clear();
    }
    public override void SetCastingAction(Action action){
        base.SetCastingAction(action);
        foreach(ActionEffect effect in effects){
            effect.SetCastingAction(action);
        }
    }
    public override void OnStart(){
        // There is no splat here when this step has no channel before it, or when an earlier step
        // faded it, because FadeSplat lets go of the splat.
        if(Channel.splat == null){
            Channel.PlaceSplat();
        }
        if(advancePhase){
            Channel.splat.AdvancePhase();
        }
        foreach(ActionEffect effect in effects){
            effect.OnStart();
        }
    }
    public override void Update(float timeDelta, float currentTime, float maxTime){
        // Worked numbers with maxTime 0.5 and currentTime 0.4 (0.1 s elapsed): Regular gives 0.2,
        // Reverse gives 0.8 and Fixed gives 1. The same value sizes both the splat and the target
        // search.
        float normalizedTime = type == Type.Fixed ? 1f : (type == Type.Regular ? 1f - currentTime / maxTime : currentTime / maxTime);
        Channel.splat.PhaseUpdate(normalizedTime, 1f);
        Unit caster = Channel.caster;
        Vector3 position = Channel.GetPosition();
        foreach(Unit target in Channel.area.GetTargets(position, Channel.direction, normalizedTime)){
            // The exclusions' hit sets are read as they stand right now, so a unit already struck
            // by an excluding component this cast is not struck again here.
            if(target.isPlayer == caster.isPlayer || HitByExclusion(target)){
                continue;
            }
            // HashSet.Add returns false for a unit already present. A unit therefore triggers
            // OnImpact on the first frame it is found and OnStay, with that frame's timeDelta, on
            // every later frame.
            if(hits.Add(target)){
                foreach(ActionEffect effect in effects){
                    effect.OnImpact(caster, target, position, target.GetPosition());
                }
            }else{
                foreach(ActionEffect effect in effects){
                    effect.OnStay(timeDelta, caster, target, position, target.GetPosition());
                }
            }
        }
    }
    public override void OnFinish(){
        foreach(ActionEffect effect in effects){
            effect.OnFinish();
        }
        // Without fade the splat stays on the channel for the next step. With fade it is handed
        // over to fade out, and the next OnStart places a new one.
        if(fade){
            Channel.FadeSplat();
        }
    }
    public override void OnCancel(){
        foreach(ActionEffect effect in effects){
            effect.OnCancel();
        }
        // The effects are cancelled first, then the base removes the channel's splat.
        base.OnCancel();
    }
    private bool HitByExclusion(Unit target){
        foreach(SearchExecuteComponent exclusion in exclusions){
            if(exclusion.hits.Contains(target)){
                return true;
            }
        }
        return false;
    }
    ActionEffect[] effects;
    SearchExecuteComponent[] exclusions;
    bool advancePhase;
    bool fade;
    Type type;
    HashSet<Unit> hits = new HashSet<Unit>();
}
