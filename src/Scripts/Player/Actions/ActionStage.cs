using UnityEngine;

public class ActionStage{
    public enum Type{
        Ready,
        Channel,
        Hold,
        Execute,
        Cooldown
    }
    // A negative time leaves the stage without a timer (the Ready stage waits for input, not time).
    public ActionStage(Type type, float time, params ActionComponent[] components){
        this.type = type;
        this.components = components;
        if(time >= 0){
            timer = new Timer(time);
        }
    }
    public void OnStart(){
        foreach(ActionComponent component in components){
            component.OnStart();
        }
    }
    public void OnFinish(){
        foreach(ActionComponent component in components){
            component.OnFinish();
        }
    }
    public void OnCancel(){
        foreach(ActionComponent component in components){
            component.OnCancel();
        }
    }
    public void OnParry(){
        foreach(ActionComponent component in components){
            component.OnParry();
        }
    }
    public void Update(float timeDelta, float currentTime, float maxTime){
        foreach(ActionComponent component in components){
            component.Update(timeDelta, currentTime, maxTime);
        }
    }
    public void Activate(Vector3 position, Vector3 direction){
        foreach(ActionComponent component in components){
            // Components shared by two actions (Apple's attack and its combo) credit the one being cast.
            component.SetCastingAction(castingAction);
            component.Activate(position, direction);
        }
    }
    public void SetCastingAction(Action action){
        castingAction = action;
        foreach(ActionComponent component in components){
            component.SetCastingAction(action);
        }
    }
    // Components have no Recycle of their own: a cancel is what takes their work off the screen.
    public void Recycle(){
        OnCancel();
    }
    public Type type;
    public Timer timer;
    ActionComponent[] components;
    Action castingAction;
}
