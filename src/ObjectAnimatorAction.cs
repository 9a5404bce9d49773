using UnityEngine;

public delegate bool ActionDelegate(ActionBase action);

public abstract class ActionBase
{
    /// <summary>
    /// Done flag. This flag is automatically attended to after being set to true and onDoneCalled being set to false.
    /// </summary>
    public bool done = false;
    public bool onDoneCalled = false;
    /// <summary>
    /// Clean flag. This flag is automatically attended to after being set to true and onCleanCalled being set to false.
    /// </summary>
    public bool canClean = false;
    public bool onCleanCalled = false;
    // Given anew when the action is made or taken from the pool, so a holder can tell it is still its own.
    public int id = nextId++;
    private static int nextId = 1;

    /// <summary>
    /// This runs once per ObjectAnimator script Update when the action is default/has customAction returning true.
    /// </summary>
    public virtual void defaultAction() { }
    /// <summary>
    /// This runs the first update after done is true when the action is default/has customDone returning true.
    /// </summary>
    public virtual void defaultDone() { }
    /// <summary>
    /// This runs the first update after canClean is true when the action is default/has customClean returning true.
    /// </summary>
    public virtual void defaultClean() { }

    /// <summary>
    /// The delegate to be fired once per Update when this action is default/has customAction returning true.
    /// </summary>
    public  ActionDelegate customAction = null;
    /// <summary>
    /// The delegate to be fired the first update after done is true when this action is default/has customDone returning true.
    /// </summary>
    public ActionDelegate customDone = null;
    /// <summary>
    /// The delegate to be fired the first update after canClean is true when this action is default/has customClean returning true.
    /// </summary>
    public ActionDelegate customClean = null;

    /// <summary>
    /// Used to give an action a proper reset after being taken from pool.
    /// Note, this doesn't reset any custom reset you might have set.
    /// </summary>
    public void resetBase()
    {
        done = false;
        onDoneCalled = false;
        canClean = false;
        onCleanCalled = false;
        customAction = null;
        customDone = null;
        customClean = null;
        id = nextId++;
    }
}

public class ActionMoveToPosLinear : ActionBase
{
    public Vector3 endPos;
    public float velocity;
    public Transform target = null;

    public ActionMoveToPosLinear(
        Transform target,
        Vector3 endPos,
        float velocity )
    { reset(target, endPos, velocity); }

    public override void defaultAction()
    {
        Vector3 pos = target.position;
        pos = Vector3.MoveTowards(pos, endPos, velocity * Time.deltaTime);
        float dist = Vector3.Distance(pos, endPos);
        if (dist < 0.01f)
        {
            done = true;
            canClean = true;
        }
        target.position = pos;
    }

    public override void defaultDone() { }

    public override void defaultClean()
    { GameObject.Destroy(target.gameObject); }

    public void reset(
        Transform target,
        Vector3 endPos,
        float velocity)
    {
        this.target = target;
        this.endPos = endPos;
        this.velocity = velocity;
    }
}

public class ActionMoveToPosWobbleSideways : ActionBase
{
    public Vector3 endPos;
    public float velocity;
    public Transform target = null;
    public float wobbleFrequency;
    public float wobbleMagnitude;

    public float angleToEnd;
    public float angle;
    public Vector3 posNoWobble;

    public ActionMoveToPosWobbleSideways(
        Transform target,
        Vector3 endPos,
        float velocity,
        float wobbleFrequency,
        float wobbleMagnitude)
    { reset(target, endPos, velocity, wobbleFrequency, wobbleMagnitude); }

    public override void defaultAction()
    {
        angle += 360f * wobbleFrequency * Time.deltaTime;
        if (angle >= 360f || angle <= -360f)
        {
            angle = angle % 360f;
        }
        float wobble = Mathf.Sin(angle * Mathf.Deg2Rad) * wobbleMagnitude;
        Vector3 wobbleAdj = Math2D.rotatedf(0, wobble, angleToEnd * Mathf.Deg2Rad);

        posNoWobble = Vector3.MoveTowards(posNoWobble, endPos, velocity * Time.deltaTime);
        float dist = Vector3.Distance(posNoWobble, endPos);
        if (dist < 0.01f)
        {
            done = true;
            canClean = true;
        }
        target.position = posNoWobble + wobbleAdj;
    }

    public override void defaultDone() { }

    public override void defaultClean()
    { GameObject.Destroy(target.gameObject); }

    public void reset(
        Transform target,
        Vector3 endPos,
        float velocity,
        float wobbleFrequency,
        float wobbleMagnitude)
    {
        this.target = target;
        this.endPos = endPos;
        this.velocity = velocity;
        this.wobbleFrequency = wobbleFrequency;
        this.wobbleMagnitude = wobbleMagnitude;
        this.angle = 0;
        float dx = endPos.x - target.position.x;
        float dy = endPos.y - target.position.y;
        angleToEnd = Mathf.Atan2(dy, dx) * Mathf.Rad2Deg;
        posNoWobble = target.position;
    }
}

public class ActionMoveToPosWobbleCircular : ActionBase
{
    public Vector3 endPos;
    public float velocity;
    public Transform target = null;
    public float wobbleFrequency;
    public float wobbleMagnitude;

    public float angle;
    public Vector3 posNoWobble;

    public ActionMoveToPosWobbleCircular(
        Transform target,
        Vector3 endPos,
        float velocity,
        float wobbleFrequency,
        float wobbleMagnitude)
    { reset(target, endPos, velocity, wobbleFrequency, wobbleMagnitude); }

    public override void defaultAction()
    {
        angle += 360f * wobbleFrequency * Time.deltaTime;
        if (angle >= 360f || angle <= -360f)
        {
            angle = angle % 360f;
        }
        float wobble = Mathf.Sin(angle * Mathf.Deg2Rad) * wobbleMagnitude;
        Vector3 wobbleAdj = Math2D.rotatedf(0, wobble, angle * Mathf.Deg2Rad);

        posNoWobble = Vector3.MoveTowards(posNoWobble, endPos, velocity * Time.deltaTime);
        float dist = Vector3.Distance(posNoWobble, endPos);
        if (dist < 0.01f)
        {
            done = true;
            canClean = true;
        }
        target.position = posNoWobble + wobbleAdj;
    }

    public override void defaultDone() { }

    public override void defaultClean()
    { GameObject.Destroy(target.gameObject); }

    public void reset(
        Transform target,
        Vector3 endPos,
        float velocity,
        float wobbleFrequency,
        float wobbleMagnitude)
    {
        this.target = target;
        this.endPos = endPos;
        this.velocity = velocity;
        this.wobbleFrequency = wobbleFrequency;
        this.wobbleMagnitude = wobbleMagnitude;
        this.angle = 0;
        posNoWobble = target.position;
    }
}

public class ActionFade : ActionBase
{
    public float startOpacity;
    public float endOpacity;
    public Transform target = null;
    public float time;
    public float timePassed;
    public Material[] materials;
    public int numMaterials;

    public ActionFade(
        Transform target,
        float startOpacity,
        float endOpacity,
        float time)
    { reset(target, startOpacity, endOpacity, time); }

    public override void defaultAction()
    {
        timePassed += Time.deltaTime;
        float opacity = Mathf.Lerp(startOpacity, endOpacity, timePassed / time);

        for (int i = 0; i < numMaterials; i++)
        {
            Material m = materials[i];
            if (m.HasProperty("_Color"))
            {
                Color c = m.color;
                c.a = opacity;
                m.color = c;
            }
        }
        if (opacity == endOpacity || timePassed >= time)
        {
            done = true;
            canClean = true;
        }
    }

    public override void defaultDone() { }

    public override void defaultClean()
    { GameObject.Destroy(target.gameObject); }

    public void reset(
        Transform target,
        float startOpacity,
        float endOpacity,
        float time)
    {
        this.target = target;
        this.startOpacity = startOpacity;
        this.endOpacity = endOpacity;
        this.time = time;
        if (this.time == 0f || float.IsNaN(this.time))
            this.time = 0.001f;
        this.timePassed = 0f;
        numMaterials = 0;
        Renderer r = target.GetComponent<Renderer>();
        if (r != null)
        {
            materials = r.materials;
            numMaterials = materials.Length;
        }
    }
}

public class ActionScale : ActionBase
{
    public float startScale;
    public float endScale;
    public Transform target = null;
    public float time;
    public float timePassed;

    Vector3 targetStartScale;

    public ActionScale(
        Transform target,
        float startScale,
        float endScale,
        float time)
    { reset(target, startScale, endScale, time); }

    public override void defaultAction()
    {
        timePassed += Time.deltaTime;
        float scale = Mathf.Lerp(startScale, endScale, timePassed / time);
        target.localScale = (targetStartScale * scale);
        if (timePassed >= time)
        {
            done = true;
            canClean = true;
        }
    }

    public override void defaultDone() { }

    public override void defaultClean()
    { GameObject.Destroy(target.gameObject); }

    public void reset(
        Transform target,
        float startScale,
        float endScale,
        float time)
    {
        this.target = target;
        this.startScale = startScale;
        this.endScale = endScale;
        this.time = time;
        if (this.time <= 0f || float.IsNaN(this.time) || float.IsNegativeInfinity(time))
            this.time = 1f;
        this.timePassed = 0f;
        targetStartScale = target.localScale;
    }
}
