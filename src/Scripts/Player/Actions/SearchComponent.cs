using UnityEngine;

// A step of a telegraphed attack: every step of one attack shares the splat and aim of its channel.
public abstract class SearchComponent : ActionComponent{
    public SearchChannelComponent Channel{get; protected set;}
    public override void Activate(Vector3 position, Vector3 direction){
        Channel.Activate(position, direction);
    }
    public override void OnCancel(){
        Channel.RemoveSplat();
    }
}
