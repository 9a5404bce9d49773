/*
 * Shakes the camera by moving and tilting the first child of this transform, leaving the parent's
 * own placement alone. shakeCamera sets the shake parameters and the first random targets. Update
 * then eases the child toward each target and picks a new one whenever progress reaches 1 while
 * time remains. After ShakeTime, stopShake eases the child back to the main camera's default pose,
 * and nothing moves while the settings flag is off.
 */
using UnityEngine;

public class cameraShake : MonoBehaviour
{
    public bool cameraShakeEnabled;
    /// <summary>
    /// Total shake duration in seconds; each shakeCamera call overwrites this and the other public
    /// values.
    /// </summary>
    public float ShakeTime = 2;
    
    public float ShakeAmount = 3;
    public float ShakeSpeed = 2;

    public float ShakeSpeedRotation = 2;
    private float ElapsedTime;
    private Transform myTransform;

    Transform child;
    Vector3 OrigPosition;
    Quaternion defaultChildRotation;

    private Vector3 targetShakePos;
    private float shakePosElapsed = 0;

    private Quaternion targetRotation;
    private float targetRotationElapsed = 0;
    private Vector3 hitDir;



    // Use this for initialization
    void Start()
    {
        myTransform = transform;

        child = myTransform.GetChild(0);
        OrigPosition = child.localPosition;
        defaultChildRotation = child.localRotation;

        targetShakePos = OrigPosition;
        targetRotation = defaultChildRotation;

        hitDir = Vector3.zero;

        // Starting both progress counters at 1 keeps the easing steps idle; ElapsedTime starts at
        // 0, though, so the first ShakeTime seconds still end in stopShake.
        shakePosElapsed = 1f;
        targetRotationElapsed = 1f;
    }

    // Update is called once per frame
    void Update()
    {
        if (!Settings.instance.cameraShakeEnabled)
            return;

        if (shakePosElapsed < 1f)
        {
            applyPositionShake();
        }

        if (targetRotationElapsed < 1f)
        {
            applyRotationShake();
        }

        if (ElapsedTime < ShakeTime)
        {
            // ElapsedTime only ticks until it reaches ShakeTime, so stopShake runs once per shake.
            ElapsedTime += Time.deltaTime;
            if (ElapsedTime >= ShakeTime)
            {
                stopShake();
            }
        }
    }

    //Actual target
    public void shakeCamera(float ShakeTime, float ShakeAmount, float ShakeSpeed, float ShakeSpeedRotation, bool applyRotationWithShake, Transform target)
    {
        // The base rotation is refreshed even when shaking is disabled, so tilt offsets build on
        // the child's rotation at the latest call.
        defaultChildRotation = child.localRotation;

        if (!Settings.instance.cameraShakeEnabled)
            return;


        ElapsedTime = 0;
        setShakeValues(ShakeTime, ShakeAmount, ShakeSpeed, ShakeSpeedRotation);

        //Mess with rotation
        if (applyRotationWithShake)
        {
            // hitDir is the target's direction in the player's local space; stopShake resets it to
            // zero.
            hitDir = Gval.player.InverseTransformPoint(target.position).normalized;
            getNewRotation();
            targetRotationElapsed = 0f;
        }

        getNewPos();
        shakePosElapsed = 0f;

    }

    //Only shake
    public void shakeCamera(float ShakeTime, float ShakeAmount, float ShakeSpeed, float ShakeSpeedRotation, bool applyRotationWithShake)
    {
        defaultChildRotation = child.localRotation;

        if (!Settings.instance.cameraShakeEnabled)
            return;


        ElapsedTime = 0;
        setShakeValues(ShakeTime, ShakeAmount, ShakeSpeed, ShakeSpeedRotation);

        //Mess with rotation
        if (applyRotationWithShake)
        {
            getNewRotation();
            targetRotationElapsed = 0f;
        }

        getNewPos();
        shakePosElapsed = 0f;
    }



    public void stopShake()
    {
        targetRotation = Quaternion.Euler(Gval.mainCamScript.pers_camera_default_rotation);

        targetShakePos = Gval.mainCamScript.pers_camera_default_position;
        // The return uses a ShakeSpeed of 0.5, so its progress takes about two seconds to reach 1;
        // rotation keeps the last ShakeSpeedRotation.
        ShakeSpeed = 0.5f;
        shakePosElapsed = 0f;
        targetRotationElapsed = 0f;

        hitDir = Vector3.zero;
    }

    private void setShakeValues(float ShakeTime, float ShakeAmount, float ShakeSpeed, float ShakeSpeedRotation)
    {
        this.ShakeTime = ShakeTime;
        this.ShakeAmount = ShakeAmount;
        this.ShakeSpeed = ShakeSpeed;
        this.ShakeSpeedRotation = ShakeSpeedRotation;
    }

    private void getNewPos()
    {
        // The target is a random local offset up to ShakeAmount units from the parent's origin.
        targetShakePos = UnityEngine.Random.insideUnitSphere * ShakeAmount;
    }

    private void getNewRotation()
    {
        if (hitDir == Vector3.zero)
        {
            // Tilts by up to 0.3 degrees on x and 1.5 degrees on z either way from the base
            // rotation.
            targetRotation = defaultChildRotation * Quaternion.Euler(UnityEngine.Random.Range(-0.3f, 0.3f), 0, UnityEngine.Random.Range(-1.5f, 1.5f));
        }
        else
        {
            targetRotation = defaultChildRotation * Quaternion.Euler(UnityEngine.Random.Range(-0.3f, 0.3f), 0, UnityEngine.Random.Range(-1.5f, 1.5f));
            
        }
    }

    void applyPositionShake()
    {
        shakePosElapsed += Time.deltaTime * ShakeSpeed;
        // Lerp runs from the current position with a growing t: at ShakeSpeed 2 and 60 fps, t goes
        // 0.033, 0.067 and so on, reaching 1 and landing on the target after about 30 frames.
        child.localPosition = Vector3.Lerp(child.localPosition, targetShakePos, shakePosElapsed);
        // A new target is picked only if another frame still fits inside ShakeTime, so the final
        // leg toward stopShake's pose is not replaced.
        if (shakePosElapsed >= 1f && ElapsedTime + Time.deltaTime < ShakeTime)
        {
            getNewPos();
            shakePosElapsed = 0f;
        }
    }

    void applyRotationShake()
    {
        targetRotationElapsed += Time.deltaTime * ShakeSpeedRotation;
        child.localRotation = Quaternion.Lerp(child.localRotation, targetRotation, targetRotationElapsed);
        if (targetRotationElapsed >= 1f && ElapsedTime + Time.deltaTime < ShakeTime)
        {
            getNewRotation();
            targetRotationElapsed = 0f;
        }
    }
}
