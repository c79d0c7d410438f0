using UnityEngine;
/// <summary>
/// An effect that is generally a flatsurface that is recyclable.
/// Compatable with fills, flashes, and fadeouts.
/// </summary>
public class Splat : PooledObject
{
    /// <summary>
    /// The sprite renderer that this component will use for displaying.
    /// </summary>
    [SerializeField]
    protected SpriteRenderer sr;
    /// <summary>
    /// Prefab for the base sprite renderer, which draws behind the effect sprite renderer and is often used
    /// for marker placement to outline a splat.
    /// </summary>
    [SerializeField]
    protected SpriteRenderer baseSr;

    /// <summary>
    /// The sprites used for different animation phases, if not all visually from the same sprite.
    /// </summary>
    [SerializeField]
    protected Sprite[] phaseSprites;
    /// <summary>
    /// The phase index mentioned above. Only used by the splat and its children.
    /// </summary>
    protected int PhaseIndex { get; private set; }
    /// <summary>
    /// The sprites used by the base animation, if any.
    /// </summary>
    [SerializeField]
    protected Sprite[] basePhaseSprites;
    /// <summary>
    /// The phase index for the base animation, if any.
    /// </summary>
    protected int BasePhaseIndex { get; private set; }
    /// <summary>
    /// The transform that this object will follow around behind itself, if any.
    /// </summary>
    Transform follow;
    Vector3 followOffset;
    /// <summary>
    /// Whether or not this object should fade out.
    /// </summary>
    bool fade;

    /// <summary>
    /// The amount to fade per second when fading out.
    /// </summary>
    [SerializeField]
    float fadeRate = 2;
    /// <summary>
    /// The amount to fade out per second on the background.
    /// </summary>
    [SerializeField]
    float backFadeRate = 8;
    /// <summary>
    /// The current fade value of this object. Declines as the splat fades.
    /// </summary>
    float fadeValue = 1;
    /// <summary>
    /// The current fade value of the backing of this object. Declines as the splat fades.
    /// </summary>
    float backFadeValue = 1;
    /// <summary>
    /// The speed at which the object flashes.
    /// </summary>
    float flashSpeed = 1;
    /// <summary>
    /// The direction in which the objects are flashing, 0 for inert, 1 for brighter, -1 for dimmer.
    /// </summary>
    float flashDirection;
    /// <summary>
    /// The current flash value. Ranges from 0-1, 1 when object is fully bright.
    /// </summary>
    float flash;
    /// <summary>
    /// The color of flashing.
    /// </summary>
    ColorHSV flashColor;

    private void Update()
    {
        // Keeps the offset captured in Place. StartFade clears follow so a fading splat stays put.
        if (follow != null)
            transform.position = follow.position + followOffset;
        if (flashDirection != 0)
        {
            // Flash bounces between 0 and 1. At speed 1, each sweep takes one second.
            flash = Mathf.Clamp(flash + flashDirection * flashSpeed * Time.deltaTime, 0, 1);
            if (flash == 0 || flash == 1)
                flashDirection = -flashDirection;
            ColorHSV c = (ColorHSV)sr.color;
            // Keeps the current alpha so flashing does not undo a fade.
            sr.color = new ColorHSV(flashColor.h, flash, flashColor.v, c.a);
        }
        if (fade)
        {
            // At rate 2, the splat is gone after 0.5 s. It is recycled once fadeValue drops to 0
            // or below.
            fadeValue -= Time.deltaTime * fadeRate;
            sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, fadeValue);
            if(fadeValue <= 0)
                Recycle();
            // The backing fades faster and is clamped at 0. At rate 8, that takes 0.125 s.
            backFadeValue = Mathf.Max(0, backFadeValue - Time.deltaTime * backFadeRate);
            if (baseSr)
                baseSr.color = new Color(baseSr.color.r, baseSr.color.g, baseSr.color.b, backFadeValue);
        }
    }

    public override void OnGive()
    {
        // Pooled splats are reused, so all per-use state is reset here. The flash state is reset
        // in OnRecycle instead.
        base.OnGive();
        fadeValue = 1;
        backFadeValue = 1;
        PhaseIndex = 0;
        // phaseSprites must hold at least one sprite, and basePhaseSprites must too whenever
        // baseSr is set.
        sr.sprite = phaseSprites[PhaseIndex];
        if(baseSr)
        {
            BasePhaseIndex = 0;
            baseSr.sprite = basePhaseSprites[BasePhaseIndex];
        }
        fade = false;
        sr.color = new Color(1, 1, 1, 1);
        if (baseSr)
        {
            baseSr.color = new Color(1, 1, 1, 1);
        }
    }

    public void Place(Vector3 position, Quaternion rotation, float scaleFactor, Transform follow = null)
    {
        transform.position = position;
        transform.rotation = rotation;
        transform.localScale = Vector3.one * scaleFactor;
        sr.sprite = phaseSprites[0];
        this.follow = follow;
        // The offset is captured once here. Passing null leaves the splat where it was placed.
        if (follow != null)
            followOffset = transform.position - follow.position;
    }

    public void AdvancePhase()
    {
        // Wraps back to 0 after the last sprite. Three sprites run 0,1,2,0.
        PhaseIndex = (PhaseIndex+1) % phaseSprites.Length;
        sr.sprite = phaseSprites[PhaseIndex];
        // The hook runs after the index and sprite change, so overrides see the new PhaseIndex.
        OnAdvancePhase();
    }

    public void AdvanceBasePhase()
    {
        if (!baseSr)
            return;
        BasePhaseIndex = (BasePhaseIndex+1) % basePhaseSprites.Length;
        baseSr.sprite = basePhaseSprites[BasePhaseIndex];
        OnAdvanceBasePhase();
    }

    public virtual void PhaseUpdate(float current, float max)
    {
    }

    protected virtual void OnAdvancePhase()
    {

    }

    protected virtual void OnAdvanceBasePhase()
    {

    }

    public void StartFade()
    {
        fade = true;
        follow = null;
        if (baseSr)
        {
            baseSr.color = new Color(1, 1, 1, 0);
        }
    }

    public void StartFlashing(float newFlashSpeed, Color newFlashColor)
    {
        flashSpeed = newFlashSpeed;
        flashColor = (ColorHSV)newFlashColor;
        // Starts dim and brightens first.
        flash = 0;
        flashDirection = 1;
    }

    public void StopFlashing()
    {
        flash = 0;
        flashDirection = 0;
        // Back to white while keeping the current alpha, so a fade in progress is not disturbed.
        sr.color = new Color(1, 1, 1, sr.color.a);
    }
    public void SetSize(float width, float height)
    {
        sr.size = new Vector2(width, height);
        if (baseSr)
        {
            baseSr.size = new Vector2(width, height);
        }
    }

    public override void OnRecycle()
    {
        // Stops any flashing so a reused splat never starts out flashing.
        StopFlashing();
    }
}
