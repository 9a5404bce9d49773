/*
 * Drives a rolling enemy along a looping list of roll points. It first pushes forward from its
 * spawn until within 5 units of the start point, then steers toward each point in turn, advancing
 * once within 6 units. Every fixed step adds forward velocity and zeroes spin, while the first
 * child is spun visually from z velocity. A player collision may knock it out: it then clones
 * itself at the spawn point and is launched upward, to be destroyed above y 25. Boost and
 * commander messages recolor its outline and may disable DmgObj for a timed effect.
 */
using UnityEngine;

public class rollingRock : MonoBehaviour, ObjectGlobalInfo.IKillableEnemy, ObjectGlobalInfo.IBoostEffectEnemy
{
    public float defaultSpeed = 1f;
    /// <summary>
    /// Eases toward setSpeed in Update; FixedUpdate applies it as a velocity change.
    /// </summary>
    [System.NonSerialized]
    public float speed = 0.2f;
    [System.NonSerialized]
    public float rotationSpeed = 1.5f;
    /// <summary>
    /// Restored by avoidObstacle once the way is clear.
    /// </summary>
    public float defaultRotationSpeed;
    public int startRollpointIndex;
    public Transform[] rollPoints;
    public Transform mySpawnPoint;
    public Transform driver;
    public LayerMask collisionCheckLayerMask;
    [System.NonSerialized]
    public bool enteringArena;
    Transform actualRoller;
    Transform myTransform;
    Vector3 currentTargetHeading;
    Rigidbody myRigidBody;
    /// <summary>
    /// Index into rollPoints of the current target; it wraps to 0 after the last point.
    /// </summary>
    int currentCamppointIndex;
    [System.NonSerialized]
    public ObjectGlobalInfo objGloInf;
    Quaternion startRot;
    /// <summary>
    /// Speed target, cut to a tenth by avoidObstacle.
    /// </summary>
    float setSpeed = 1f;
    float collisionAvoidInterval = 0.33f;
    bool killed;
    /// <summary>
    /// Seconds left on a boost or fear effect, counted down in Update.
    /// </summary>
    float boostEffectLeft;
    public Transform currentTargetTransformStart;
    [System.NonSerialized]
    public Gval.GLOBALTYPE activeBoostEffect;

    Gval.GLOBALTYPE ObjectGlobalInfo.IBoostEffectEnemy.getActiveBoostEffect()
    {
        return activeBoostEffect;
    }
    /// <summary>
    /// Any boost sets activeBoostEffect and the timer. General fear also counts, turns the outline
    /// red, disables DmgObj and returns true. Charm only counts and recolors, and returns false, as
    /// does any other type.
    /// </summary>
    bool ObjectGlobalInfo.IBoostEffectEnemy.handleBoostEffect(Gval.GLOBALTYPE boost, Transform sender, float effect, float extraValue)
    {
        activeBoostEffect = boost;
        boostEffectLeft = effect;
        bool success = false;
        switch (boost)
        {
            case Gval.GLOBALTYPE.Boost_general_fear:
                ScoreCounter.instance.boostGeneralEnemiesAffected++;
                ResLoad.instance.changeOutlineShader(objGloInf.myModel.material, new Color(1f, 0.376f, 0.376f)); //red
                GetComponent<DmgObj>().enabled = false;
                success = true;
                break;
            case Gval.GLOBALTYPE.Boost_general_charm:
                ScoreCounter.instance.boostGeneralEnemiesAffected++;
                ResLoad.instance.changeOutlineShader(objGloInf.myModel.material, new Color(0.62f,1f,1f));
                break;
        }
        return success;
    }

	void Awake()
    {
        enteringArena = true;
        myTransform = transform;
        myRigidBody = myTransform.GetComponent<Rigidbody>();
        actualRoller = myTransform.GetChild(0);
        // The heading keeps y at 0.1 until the first point is reached; later headings use the
        // rock's own height, so steering stays level.
        currentTargetHeading = new Vector3(rollPoints[startRollpointIndex].position.x,0.1f,rollPoints[startRollpointIndex].position.z);
        currentCamppointIndex = startRollpointIndex;
        myTransform.rotation = mySpawnPoint.rotation;
        speed = setSpeed = defaultSpeed;
        rotationSpeed = defaultSpeed;
        objGloInf = driver.GetComponent<ObjectGlobalInfo>();
        objGloInf = gameObject.GetComponent<ObjectGlobalInfo>();
        currentTargetTransformStart = rollPoints[startRollpointIndex];

        // LookAt replaces the spawn rotation set above, so the forward push during entry heads at
        // the start point.
        myTransform.LookAt(new Vector3(rollPoints[startRollpointIndex].position.x, 1f, rollPoints[startRollpointIndex].position.z));
        
    }
    void Update()
    { 
        if (boostEffectLeft > 0)
        {
            boostEffectLeft -= Time.deltaTime;
            // When the timer crosses zero, damage comes back, the boost clears and the
            // Mobile/VertexLit shader replaces the outline.
            if (boostEffectLeft < 0)
            {
                GetComponent<DmgObj>().enabled = true;
                boostEffectLeft = 0;
                GetComponent<DmgObj>().enabled = true;
                activeBoostEffect = Gval.GLOBALTYPE.None;
                objGloInf.myModel.material.shader = Shader.Find("Mobile/VertexLit");
            }
        }
        // At 60 fps, a factor of deltaTime*4 closes about 6.7% of the gap each frame.
        speed = Mathf.Lerp(speed, setSpeed, Time.deltaTime * 4f);
        collisionAvoidInterval -= Time.deltaTime;
        // Only world z velocity spins the child, at 45 degrees per second per unit of speed.
        actualRoller.Rotate(Time.deltaTime * Mathf.Abs(myRigidBody.velocity.z) * 45f, 0, 0, Space.Self);
        if (!enteringArena && !killed)
        {
            // A rotationSpeed of 0, set by avoidObstacle, freezes steering.
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(currentTargetHeading - myTransform.position), Time.deltaTime * rotationSpeed);

            if (Vector3.Distance(currentTargetHeading, myTransform.position) < 6f)
            {
                currentCamppointIndex++;
                if (currentCamppointIndex > rollPoints.Length - 1)
                {
                    currentCamppointIndex = 0;
                }
                currentTargetHeading = new Vector3(rollPoints[currentCamppointIndex].position.x, myTransform.position.y, rollPoints[currentCamppointIndex].position.z);
            }
        }
        else
        {
            if(killed)
            {
                // A knocked-out rock was launched upward and is destroyed once above y 25.
                if (myTransform.position.y > 25f)
                {
                    Destroy(gameObject);
                }
            }
        }
	}

    void FixedUpdate()
    {
        // VelocityChange ignores mass, and Time.timeScale zeroes the push while time is stopped.
        myRigidBody.AddRelativeForce(Vector3.forward * speed * Time.timeScale, ForceMode.VelocityChange);
        // Clearing angular velocity every step stops physics from tumbling the body; the visible
        // roll comes from the child.
        myRigidBody.angularVelocity = Vector3.zero;

        if (enteringArena)
        {
            float distanceFromStartPoint = Vector3.Distance(myTransform.position, rollPoints[startRollpointIndex].position);
            // Entry ends within 5 units of the start point, and Update's steering then takes over.
            if (distanceFromStartPoint < 5)
            {
                speed = defaultSpeed;
                enteringArena = false;
                currentTargetHeading = new Vector3(
                rollPoints[startRollpointIndex].position.x, 
                0.1f, 
                rollPoints[startRollpointIndex].position.z);
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.transform.CompareTag("Player") && !killed)
        {
            ObjectGlobalInfo colObjInfo = collision.transform.GetComponent<ObjectGlobalInfo>();
            bool hit = false;
            // A hit counts in three ways: the collider has both CanKOVehicle and Boost;
            // objGloInf's active boost effect has CanKOVehicle (recorded in usedType); or the
            // collider has CanKOVehicle and so does GlobalController.activeBoost. An invulnerable
            // player also counts.
            if(colObjInfo != null && colObjInfo.checkFlag(Gval.GLOBALTYPE_FLAG.CanKOVehicle) && colObjInfo.checkFlag(Gval.GLOBALTYPE_FLAG.Boost))
            {
                hit = true;
            }
            Gval.GLOBALTYPE usedType = Gval.GLOBALTYPE.None;
            if(!hit && ResLoad.instance.globalTypeInfoAsset.checkFlag(objGloInf.getActiveBoostEffect(), Gval.GLOBALTYPE_FLAG.CanKOVehicle))
            {
                hit = true;
                usedType = objGloInf.getActiveBoostEffect();
            }
            if (!hit && colObjInfo != null && colObjInfo.checkFlag(Gval.GLOBALTYPE_FLAG.CanKOVehicle) && ResLoad.instance.globalTypeInfoAsset.checkFlag(GlobalController.activeBoost, Gval.GLOBALTYPE_FLAG.CanKOVehicle))
            {
                hit = true;
            }
            if (Gval.playerController.tryTriggerBoostEffect(objGloInf))
            {
                
            }
            if (Gval.playerController.invulnerable || hit)
            {
                // Clones this object at mySpawnPoint, so a fresh rock starts with its own Awake
                // and enteringArena true.
                Instantiate(myTransform, mySpawnPoint.position, mySpawnPoint.rotation);
                killed = true;
                GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_hit_rock),3);
                // An upward impulse of 350000 sends the rock past y 25, where Update destroys it.
                myRigidBody.AddForce(Vector3.up * 35000f * 10f, ForceMode.Impulse);
                GloFu.playAudioInSpot(myTransform.position, objGloInf.myCharacterInfo.deathClips,1.5f);
                // Falls back to the global active boost when the rock's own effect was not the
                // cause.
                if (usedType == Gval.GLOBALTYPE.None)
                {
                    usedType = GlobalController.activeBoost;
                }
                objGloInf.killWithBoost(usedType, collision.transform.position, 10f, false, Gval.DEATHEFFECTTYPE.NONE);
            }
            else
            {
                GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_hit_vehicle),1.5f);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        ObjectGlobalInfo otherInfo = other.GetComponent<ObjectGlobalInfo>();
        if (otherInfo != null)
        {
            // A PlayerGhost trigger knocks the rock out through both this killWithBoost and
            // objGloInf's.
            if (otherInfo.globalType == Gval.GLOBALTYPE.PlayerGhost)
            {
                killWithBoost(other.transform.position, 10f, false, Gval.DEATHEFFECTTYPE.DEFAULT, Gval.GLOBALTYPE.PlayerGhost);
                objGloInf.killWithBoost(Gval.GLOBALTYPE.PlayerGhost, other.transform.position, 10f, false, Gval.DEATHEFFECTTYPE.THROWROCK);
            }
        }

        if (other.transform.CompareTag("Trap"))
        {
            objGloInf.killWithBoost(Gval.GLOBALTYPE.Turd, other.transform.position, 10f, false, Gval.DEATHEFFECTTYPE.NONE);
        }
    }

    /// <summary>
    /// An obstacle cuts the speed target to a tenth and freezes steering; once clear, both return
    /// to their defaults.
    /// </summary>
    public void avoidObstacle(bool obstacleAhead)
    {
        if (obstacleAhead)
        {
            setSpeed = defaultSpeed / 10f;
            rotationSpeed = 0f;
            collisionAvoidInterval = 0.33f;
        }
        else
        {
            rotationSpeed = defaultRotationSpeed;
            setSpeed = defaultSpeed;
        }
    }

    public void HandleEnemyCommanderMessage(Gval.ENEMYCOMMAND command, float effect)
    {
        // Only FEAR is handled; it sets Boost_fear with the same red outline and DmgObj shutdown
        // as general fear.
        switch (command)
        {
            case Gval.ENEMYCOMMAND.FEAR:
                activeBoostEffect = Gval.GLOBALTYPE.Boost_fear;
                ResLoad.instance.changeOutlineShader(objGloInf.myModel.material, new Color(1f, 0.376f, 0.376f)); //red
                ScoreCounter.instance.boostEnemiesAffected++;
                boostEffectLeft = effect;
                GetComponent<DmgObj>().enabled = false;
                break;
        }
    }

    public Transform killWithBoost(Vector3 worldPosKill, float velocity, bool generalBoost, Gval.DEATHEFFECTTYPE deathEffectTYpe, Gval.GLOBALTYPE globalType)
    {
        // An inactive object returns null without scoring.
        if (!objGloInf.active)
        {
            return null;
        }
        checkKilledByBoost();
        ScoreCounter.instance.updateChallengeScores(Gval.CHALLENGETYPE.HitEnemies, Gval.playerController.myGlobInfo.globalType, objGloInf.globalType, globalType);
        // The force points away from the kill point with size 400 times velocity; 10 gives 4000.
        return objGloInf.knockout(true, -1f, (myTransform.position - worldPosKill).normalized, 400f * velocity, Gval.DEATHEFFECTTYPE.NONE);
    }

    public Transform knockout(bool playeffect, float extraRagdollForce, Vector3 forceDirection, float collisionForce, Gval.DEATHEFFECTTYPE dType)
    {
        killed = true;
        // The driver is ragdolled with an upward force of RagdollExtraForce plus extraRagdollForce
        // and a random death cry, then the rock is launched upward.
        ObjectToRagdoll.TurnObjectToRagdoll(driver, new Vector3(0, objGloInf.myCharacterInfo.RagdollExtraForce + extraRagdollForce), objGloInf.myCharacterInfo.deathCries[Random.Range(0, objGloInf.myCharacterInfo.deathCries.Length)], null);
        GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_hit_rock), 3);
        myRigidBody.AddForce(Vector3.up * 35000f * 10f, ForceMode.Impulse);
        return null;
    }

    /// <summary>
    /// Returns how many boosts are active (0, 1 or 2: character and general); each one adds KO
    /// counts, challenge progress and analytics.
    /// </summary>
    public int checkKilledByBoost()
    {
        Gval.GLOBALTYPE boost = Gval.GLOBALTYPE.None;
        Gval.GLOBALTYPE globalType = objGloInf.globalType;
        int num = 0;
        if (Gval.playerController.activeBoost != Gval.GLOBALTYPE.None)
        {
            // The reported type comes from GlobalController.currentCharacterBoost, not from the
            // player's activeBoost.
            boost = GlobalController.currentCharacterBoost.myGlobalType;
            ScoreCounter.instance.boostEnemiesKOd++;
            ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockoutEnemiesWithCharacterBoost, Gval.playerController.myGlobInfo.globalType, 1f, false, globalType, boost);
            ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockoutVehicle, Gval.playerController.myGlobInfo.globalType, 1f, false, globalType, boost);
            ScoreCounter.instance.analytic.num_knockoutBoost += 1;
            num++;
        }
        if (Gval.playerController.activeGeneralBoost != Gval.GLOBALTYPE.None && GlobalController.currentGeneralBoost != null)
        {
            boost = GlobalController.currentGeneralBoost.myGlobalType;
            ScoreCounter.instance.boostGeneralEnemiesKOd++;
            ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockoutEnemiesWithGeneralBoost, Gval.playerController.myGlobInfo.globalType, 1f, false, globalType, boost);
            ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockoutVehicle, Gval.playerController.myGlobInfo.globalType, 1f, false, globalType, boost);
            ScoreCounter.instance.analytic.num_knockoutBoost += 1;
            num++;
        }
        return num;
    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable, so only enabled rocks receive commands.
        MainController.HandleEnemyCommanderMessage += HandleEnemyCommanderMessage;
    }

    void OnDisable()
    {
        MainController.HandleEnemyCommanderMessage -= HandleEnemyCommanderMessage;
        // Also takes this rock off the active enemies list.
        ResLoad.instance.updateActiveEnemiesList(objGloInf, false);
    }
}
