/*
 * Runs one ability as a looping sequence of stages that starts from a Ready stage. Activate moves
 * out of Ready, and Update spends each frame's time across stages, advancing them by timer or by
 * the held input. Cancel and Parry jump to the first Cooldown stage, or to Ready if there is none.
 * Stages are also grouped by type so the time queries can sum or index the stages of one kind.
 */
using System.Collections.Generic;
using UnityEngine;

public class Action{
    /// <summary>
    /// At least one stage is required, since stages[0] is read unguarded. A Ready stage with -1 is
    /// prepended whenever the first given stage isn't Ready, so index 0 is always a Ready stage.
    /// </summary>
    public Action(Unit caster, params ActionStage[] stages){
        this.caster = caster;
        this.stages = new List<ActionStage>();
        int numConcurrent = 0;
        if(stages[0].type != ActionStage.Type.Ready){
            this.stages.Add(new ActionStage(ActionStage.Type.Ready, -1));
        }
        for(int i = 0; i < stages.Length; i++){
            numConcurrent = Mathf.Max(numConcurrent, (int) stages[i].type);
            this.stages.Add(stages[i]);
        }
        // The per-type lists keep the order of the full sequence, so CheckStage and the indexed
        // queries count stages of one type in play order.
        for(int i = 0; i < this.stages.Count; i++){
            if(!stagesByType.ContainsKey(this.stages[i].type)){
                stagesByType[this.stages[i].type] = new List<ActionStage>();
            }
            stagesByType[this.stages[i].type].Add(this.stages[i]);
        }
        currentStage = this.stages[0];
        foreach(ActionStage stage in this.stages){
            stage.SetCastingAction(this);
        }
    }
    /// <summary>
    /// The index wraps, so leaving the last stage returns to Ready: with Ready, Channel, Execute
    /// and Cooldown, index 3 becomes (3+1)%4 = 0. Reaching Ready clears canceled; any other stage
    /// has its timer activated.
    /// </summary>
    private void AdvanceStage(){
        currentStage.OnFinish();
        stageIndex = (stageIndex + 1) % stages.Count;
        currentStage = stages[stageIndex];
        currentStage.OnStart();
        if(currentStage.type == ActionStage.Type.Ready){
            canceled = false;
        }else{
            currentStage.timer.Activate(false);
        }
    }
    /// <summary>
    /// Activates every stage, Ready included, with the same position and direction, then advances
    /// once. It does not check that the current stage is Ready.
    /// </summary>
    public void Activate(Vector3 position, Vector3 direction){
        foreach(ActionStage stage in stages){
            stage.Activate(position, direction);
        }
        AdvanceStage();
    }
    /// <summary>
    /// One frame can span several stages because the timer's remainder becomes the time left to
    /// spend. If a 0.05 s frame leaves a remainder of 0.03, the stage is updated with 0.02 and the
    /// next stage receives 0.03. The loop stops at Ready or when no time is left.
    /// </summary>
    public void Update(bool input){
        float timeDelta = Time.deltaTime;
        while(currentStage.type != ActionStage.Type.Ready && timeDelta > 0){
            currentStage.timer.AddTime(-timeDelta);
            currentStage.Update(timeDelta - currentStage.timer.GetRemainder(), currentStage.timer.GetTime(), currentStage.timer.GetMaxTime());
            timeDelta = currentStage.timer.GetRemainder();
            TryAdvanceStage(input);
        }
    }
    /// <summary>
    /// Input is checked before the timer. Releasing during Channel cancels even a finished channel,
    /// and releasing during Hold ends it at once.
    /// </summary>
    private void TryAdvanceStage(bool input){
        if(!input && currentStage.type == ActionStage.Type.Channel){
            Cancel();
            return;
        }
        if(!input && currentStage.type == ActionStage.Type.Hold){
            AdvanceStage();
            return;
        }
        if(currentStage.timer.done){
            AdvanceStage();
        }
    }
    /// <summary>
    /// Runs OnCancel for every stage up to and including the current one. stageIndex then points at
    /// the landing stage, so later advances continue from there, and canceled stays true until the
    /// sequence next reaches Ready.
    /// </summary>
    public void Cancel(){
        for(int i = 0; i <= stageIndex; i++){
            stages[i].OnCancel();
        }
        if(stagesByType.ContainsKey(ActionStage.Type.Cooldown)){
            currentStage = stagesByType[ActionStage.Type.Cooldown][0];
        }else{
            currentStage = stagesByType[ActionStage.Type.Ready][0];
        }
        currentStage.OnStart();
        // A landing stage may have no timer, so it is only activated when one exists.
        if(currentStage.timer != null){
            currentStage.timer.Activate(false);
        }
        stageIndex = stages.IndexOf(currentStage);
        canceled = true;
        if(caster.animations != null){
            caster.animations.SwitchTo("Base Layer.Idle", true);
            caster.animations.SwitchTo("Base Layer.Idle", false);
        }
    }
    public bool WasCanceled(){
        return canceled;
    }
    public bool CheckStageType(ActionStage.Type type){
        return (currentStage.type == type);
    }

    public bool CheckStage(ActionStage.Type type, int index){
        return stagesByType.ContainsKey(type) && stagesByType[type].Count > index && currentStage == stagesByType[type][index];
    }
    public int GetStageIndexWithinType(){
        return stagesByType[currentStage.type].IndexOf(currentStage);
    }

    public bool Charging(){
        return currentStage.type == ActionStage.Type.Channel || currentStage.type == ActionStage.Type.Hold;
    }
    public bool ReadyOrChannel(){
        return currentStage.type == ActionStage.Type.Ready || currentStage.type == ActionStage.Type.Channel;
    }
    public bool Ready(){
        return (currentStage.type == ActionStage.Type.Ready);
    }
    public bool Done(){
        return currentStage.type == ActionStage.Type.Cooldown || currentStage.type == ActionStage.Type.Ready;
    }
    /// <summary>
    /// Divides the summed time by the summed maximum across every stage of the type. For a type
    /// with no stages both sums are 0, and the float division gives NaN.
    /// </summary>
    public float GetTimeRatio(ActionStage.Type type){
        float time = GetTime(type);
        float maxTime = GetMaxTime(type);
        return (time / maxTime);
    }
    public float GetMaxTime(ActionStage.Type type){
        if(!stagesByType.ContainsKey(type)){
            return 0;
        }
        float result = 0;
        for(int i = 0; i < stagesByType[type].Count; i++){
            result += stagesByType[type][i].timer.GetMaxTime();
        }
        return result;
    }
    public float GetTime(ActionStage.Type type){
        if(!stagesByType.ContainsKey(type)){
            return 0;
        }
        float result = 0;
        for(int i = 0; i < stagesByType[type].Count; i++){
            result += stagesByType[type][i].timer.GetTime();
        }
        return result;
    }
    /// <summary>
    /// A missing type or an out-of-range index gives 0 rather than throwing.
    /// </summary>
    public float GetTimeRatio(ActionStage.Type type, int i){
        if(!stagesByType.ContainsKey(type) || stagesByType[type].Count <= i){
            return 0;
        }
        return stagesByType[type][i].timer.GetTimeRatio();
    }
    public float GetMaxTime(ActionStage.Type type, int i){
        if(!stagesByType.ContainsKey(type) || stagesByType[type].Count <= i){
            return 0;
        }
        return stagesByType[type][i].timer.GetMaxTime();
    }
    public float GetTime(ActionStage.Type type, int i){
        if(!stagesByType.ContainsKey(type) || stagesByType[type].Count <= i){
            return 0;
        }
        return stagesByType[type][i].timer.GetTime();
    }
    /// <summary>
    /// Hold and Execute count as fully charged. During Channel it returns the summed current time
    /// of all Channel stages; otherwise it returns the full summed channel maximum.
    /// </summary>
    public float RemainingChargeTime(){
        if(currentStage.type == ActionStage.Type.Hold || currentStage.type == ActionStage.Type.Execute){
            return 0;
        }
        if(currentStage.type == ActionStage.Type.Channel){
            return GetTime(ActionStage.Type.Channel);
        }
        return GetMaxTime(ActionStage.Type.Channel);
    }
    private static float parryCooldown = 1.5f;
    /// <summary>
    /// When Cancel lands on a Cooldown stage, that stage gets an extra 1.5 s. OnParry then goes to
    /// whichever stage Cancel landed on.
    /// </summary>
    public void Parry(){
        Cancel();
        if(currentStage.type == ActionStage.Type.Cooldown){
            currentStage.timer.AddTime(parryCooldown);
        }
        currentStage.OnParry();
    }

    /// <summary>
    /// Resets to the first Ready stage without running OnCancel or OnFinish, and leaves canceled
    /// unchanged.
    /// </summary>
    public void Recycle(){
        currentStage = stagesByType[ActionStage.Type.Ready][0];
        currentStage.OnStart();
        stageIndex = stages.IndexOf(currentStage);
        foreach(ActionStage stage in stages){
            stage.Recycle();
        }
    }
    public string killText;
    public Color killTextColor;
    Dictionary<ActionStage.Type, List<ActionStage>> stagesByType = new Dictionary<ActionStage.Type, List<ActionStage>>();
    bool canceled;
    List<ActionStage> stages;
    public ActionStage currentStage;
    int stageIndex;
    Unit caster;
}
