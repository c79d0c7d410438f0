using UnityEngine;

/// <summary>
/// Animation responsible for producing a transform change for an object, such as a squish.
/// </summary>
public class TransformAnimations : MonoBehaviour
{
    float minSquish = .1f;
    float squish = 1;
    /// <summary>
    /// Direction in which squish is pushed. -1 for downward squish, 1 for push back to base scale, 0 for inert.
    /// </summary>
    float squishDirection;
    /// <summary>
    /// The speed at which the squish returns
    /// </summary>
    float squishSpeed = 5;
    Vector3 baseScale;

    private void Update()
    {
        if (squishDirection != 0)
        {
            // The clamp keeps squish within minSquish..1. At speed 5, going from 1 down to 0.1
            // takes 0.18 s, and the return takes another 0.18 s.
            squish = Mathf.Clamp(squish + squishDirection * squishSpeed * Time.deltaTime, minSquish, 1);
            // Exact float comparison works because Clamp returns the bound itself. Reaching the
            // floor reverses direction, and reaching 1 stops the squish.
            if (squish == minSquish)
                squishDirection = -squishDirection;
            else if (squish == 1)
                squishDirection = 0;
            transform.localScale = new Vector3(baseScale.x, baseScale.y * squish, baseScale.z);
        }
    }

    public void OnFirstTimeLoadForPlay()
    {
        // Must run before any squish or OnLoadForPlay. Until then baseScale is zero and the object
        // would be scaled to nothing.
        baseScale = transform.localScale;
    }

    public void OnLoadForPlay()
    {
        squish = 1;
        transform.localScale = baseScale;
    }

    public void StartSquish()
    {
        squishDirection = -1;
    }
}
