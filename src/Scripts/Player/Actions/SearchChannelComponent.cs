using UnityEngine;

// Shows the attack's splat, placed by the area at the caster plus the action's offset (scaled by offsetScale), and fills it over the stage.
public class SearchChannelComponent : SearchComponent{
    public SearchChannelComponent(Unit caster, ObjectPool<Splat> pool, ISearchArea area, float offsetScale = 1f, bool follow = true){
        Channel = this;
        this.caster = caster;
        this.pool = pool;
        this.area = area;
        this.offsetScale = offsetScale;
        this.follow = follow;
    }
    public override void Activate(Vector3 position, Vector3 direction){
        offset = position * offsetScale;
        this.direction = direction;
    }
    public override void OnStart(){
        PlaceSplat();
    }
    public override void Update(float timeDelta, float currentTime, float maxTime){
        splat.PhaseUpdate(maxTime - currentTime, maxTime);
    }
    public void PlaceSplat(){
        splat = pool.Give();
        placedPosition = caster.GetPosition() + offset;
        area.PlaceSplat(splat, caster.GetPosition(), offset, direction, follow ? caster.transform : null);
    }
    public void RemoveSplat(){
        if(splat != null){
            splat.Recycle();
            splat = null;
        }
    }
    // The fading splat recycles itself; the pool may hand it to another attack, so it is let go here.
    public void FadeSplat(){
        splat.StartFade();
        splat = null;
    }
    // Where the area lies now: it moves with the caster when the splat follows it.
    public Vector3 GetPosition(){
        return follow ? caster.GetPosition() + offset : placedPosition;
    }
    public Unit caster;
    public ISearchArea area;
    public Vector3 direction;
    public Splat splat;
    ObjectPool<Splat> pool;
    float offsetScale;
    bool follow;
    Vector3 offset;
    Vector3 placedPosition;
}
