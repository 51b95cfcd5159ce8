/*
 * Fires ballistic shells from a deck gun. The Vector3 FireDeckGun refuses a shot whose line
 * crosses the Enemy layer. The next overload turns the target into a yaw, a horizontal distance
 * and a height. The last checks the cooldown and that the muzzle is above water, gets a perturbed
 * low-arc pitch and yaw from ComputeTrajectory, and spawns a DeckGunShell with split speeds and a
 * lifetime. Update counts the cooldown down, plays a reload sound near its end, fades the muzzle
 * smoke and shrinks the flash.
 */
using UnityEngine;

public class DeckGunFire : MonoBehaviour {
    
    public GameObject m_shellObject;
    public GameObject m_muzzleFlash;
    public GameObject m_muzzleSmoke;
    public GameObject m_smokeBurst;
    public Transform m_muzzleTransform;
    public Transform m_pitchTransform;				// Used for computing error on the pitch of the gun
    /// <summary>
    /// Indexed by (int)GameSettings.Difficulty, so it needs one entry per difficulty; the same
    /// holds for m_errorAt1000M.
    /// </summary>
    public float[] m_cooldownTime;
    public float m_cooldownRandomTime;
    public float m_muzzleSmokeTime;
    public float m_muzzleVelocity;
    public float m_gravity;
    public float[] m_errorAt1000M;
    public string m_fireSoundName;

    private float m_currentCooldown;
    private float m_currentSmokeTime;
    private bool m_playedReload;

    void Start()
    {
        m_currentCooldown = 0.0f;
        // Overrides any inspector value, so the smoke always fades over 5 seconds.
        m_muzzleSmokeTime = 5.0f;
        m_playedReload = false;
        if (!m_muzzleTransform)
        {
            m_muzzleTransform = transform;
        }
    }

    void Update()
    {
        if (m_currentCooldown > 0.0f)
        {
            m_currentCooldown -= Time.deltaTime;

            // The reload sound plays once, when 0.1 seconds remain; FireDeckGun clears the flag
            // for the next shot.
            if (m_playedReload == false && m_currentCooldown <= 0.1f)
            {
                SoundManager.Instance.PlayClipOnGameObject(m_muzzleTransform.gameObject, "DeckGunLoad", 20, false);
                m_playedReload = true;
            }
        }
        else if (m_currentCooldown < 0.0f)
        {
            m_currentCooldown = 0.0f;
        }

        if (m_muzzleSmoke != null)
        {
            // Smoke is emitted only while smoke time remains.
            m_muzzleSmoke.GetComponent<ParticleSystem>().enableEmission = m_currentSmokeTime > 0.0f;

            if (m_currentSmokeTime > 0.0f)
            {
                m_currentSmokeTime -= Time.deltaTime;

                Color clr = m_muzzleSmoke.GetComponent<ParticleSystem>().startColor;
                // Alpha fades linearly from 0.5 to 0 over m_muzzleSmokeTime.
                clr.a = (m_currentSmokeTime / m_muzzleSmokeTime) * 0.5f;
                m_muzzleSmoke.GetComponent<ParticleSystem>().startColor = clr;
            }
        }

        if (m_muzzleFlash != null && m_muzzleFlash.GetComponent<Renderer>().enabled == true)
        {
            // The flash shrinks to 80% each frame; from scale 2 it drops below 0.1 after 14 frames
            // (2 × 0.8^14 ≈ 0.088).
            Vector3 s = m_muzzleFlash.transform.localScale * 0.8f;
            m_muzzleFlash.transform.localScale = s;

            if (m_muzzleFlash.transform.localScale.x < 0.1)
            {
                m_muzzleFlash.GetComponent<Renderer>().enabled = false;
                // Resets the scale and adds a random roll, so the next flash looks different.
                m_muzzleFlash.transform.localScale = new Vector3(2, 2, 2);
                m_muzzleFlash.transform.Rotate(0, 0, Random.Range(30, 270));
            }
        }
    }

    public string GetTransformPath(Transform obj) {
        return(GetTransformPath(obj, string.Empty));
    }
    /// <summary>
    /// Builds "/root/.../obj" by putting each name in front while walking up the parents.
    /// </summary>
    public string GetTransformPath(Transform obj, string path) {
        path = "/" + obj.name + path;
        if (obj.parent != null) {
            return(GetTransformPath(obj.parent, path));
        }
        return(path);
    }

    public bool FireDeckGun(Vector3 targetPos)
    {
        Vector3 distVec = targetPos - m_muzzleTransform.position;
        RaycastHit hitInfo;
        // Only the Enemy layer is tested, up to 3000 units along the line to the target.
        int enemyLayerMask = 1 << LayerMask.NameToLayer("Enemy");
        if (Physics.Raycast(m_muzzleTransform.position, distVec, out hitInfo, 3000.0f, enemyLayerMask))
        {
            // Don't fire if you are going to hit a friendly ship
            return false;
        }
        else {
            return FireDeckGun(targetPos, distVec);
        }
    }

    public bool FireDeckGun(Vector3 targetPos, Vector3 aimDirection)
    {

        // Yaw is 0 along +Z and 90 along +X.
        float inputYaw = Mathf.Atan2(aimDirection.x, aimDirection.z) * Mathf.Rad2Deg;

        targetPos -= m_muzzleTransform.position;
        float yDist = targetPos.y;
        // Flattening gives the horizontal range, and the height is kept apart.
        targetPos.y = 0;

        float xzDist = targetPos.magnitude;

        return FireDeckGun(inputYaw, xzDist, yDist);
    }

    public bool FireDeckGun(float inputYaw, float xzDist, float yDist)
    {
        if (m_currentCooldown > float.Epsilon)
        {
            return false;
        }
        // A muzzle below sea level can't fire.
        if (m_muzzleTransform.position.y < 0.0f)
        {
            return false;
        }

        // Set difficulty appropriate deckgun cooldown
        m_currentCooldown = m_cooldownTime[(int)GameSettings.Difficulty] + Random.Range(0.0f, m_cooldownRandomTime);
        m_playedReload = false;

        // ComputeTrajectory changes neither value when there is no solution, so such a shot flies
        // at 45 degrees on the unperturbed yaw.
        float launchPitch = 45.0f;
        float launchYaw = inputYaw;

        // NOTE: We don't give up on a shot because its out of range, we just do a max range shot
        ComputeTrajectory(xzDist, yDist, ref launchPitch, ref launchYaw);
        if (m_fireSoundName != null)
        {
            GameObject sfxgo = m_muzzleTransform.gameObject;
            // Falls back to the gun's own object when the muzzle is inactive, so the sound still
            // plays.
            if (!sfxgo.activeInHierarchy) {
                sfxgo = gameObject;
            }
            SoundManager.Instance.PlayClipOnGameObject(sfxgo, m_fireSoundName, 3000, false);
        }

        GameObject shellObject = (GameObject)Instantiate(m_shellObject, m_muzzleTransform.position, Quaternion.identity);
        // The shell takes the shooter's layer.
        shellObject.layer = gameObject.layer;
        shellObject.transform.Rotate(launchPitch, launchYaw, 0);

        DeckGunShell dgs = shellObject.GetComponent<DeckGunShell>();
        dgs.m_gravity = m_gravity;
        // Muzzle speed splits into horizontal and vertical parts; velocity 100 at 30 degrees gives
        // 86.6 and 50.
        dgs.m_speed = Mathf.Cos(launchPitch * Mathf.Deg2Rad) * m_muzzleVelocity;
        dgs.m_velY = Mathf.Sin(launchPitch * Mathf.Deg2Rad) * m_muzzleVelocity;

        // Flight time back to launch height is 2·vy/g, plus one second, and at least 1; vy 50 with
        // g 10 gives 11 seconds.
        float maxHangTime = 1 + 2 * (Mathf.Sin(launchPitch * Mathf.Deg2Rad) * m_muzzleVelocity / m_gravity);
	    maxHangTime = Mathf.Max(1, maxHangTime);

        dgs.m_lifetime = maxHangTime;
        dgs.m_owner = transform.gameObject;

        if (m_muzzleTransform.GetComponent<AudioSource>() != null)
        {
            m_muzzleTransform.GetComponent<AudioSource>().Play();
        }

        if (m_muzzleFlash != null)
        {
            m_muzzleFlash.GetComponent<Renderer>().enabled = true;
            m_currentSmokeTime = m_muzzleSmokeTime;
            m_smokeBurst.GetComponent<ParticleSystem>().Emit(15);
        }
        return true;
    }

    public bool ComputeTrajectory(float xzDist, float yDist, ref float launchPitch, ref float launchYaw)
    {
        // randomly perturb yaw and range, based on base dev at 1000M
        float yawerr = xzDist * m_errorAt1000M[(int)GameSettings.Difficulty] * 0.001f;
        float yawperturb = Random.Range(-yawerr, yawerr);
        xzDist += yawperturb;

        // A second error of the same size, based on the perturbed range, becomes an angle through
        // atan(error / range) and is then added to the yaw.
        float pitcherr = xzDist * m_errorAt1000M[(int)GameSettings.Difficulty] * 0.001f;
        float pitchperturb = Random.Range(-pitcherr, pitcherr);
        if (xzDist > float.Epsilon)
        {
            pitchperturb = pitchperturb / xzDist;
        }
        else
        {
            pitchperturb = 0;
        }

        // added pitch error % based on range
        float pitchErrorDegrees = Mathf.Atan(pitchperturb) * Mathf.Rad2Deg;

        // Compute angle of launch
        float v4 = m_muzzleVelocity * m_muzzleVelocity * m_muzzleVelocity * m_muzzleVelocity;
        // Projectile angle: tan θ = (v² − √(v⁴ − g(g·x² + 2·y·v²))) / (g·x). The minus root gives
        // the flatter of the two arcs, and a negative radical means the target is out of reach.
        float grav = m_gravity * (m_gravity * xzDist * xzDist + 2.0f * yDist * m_muzzleVelocity * m_muzzleVelocity);
        float radical = v4 - grav;
        if (radical < 0.0f)
        {
            // Can't reach target
            return false;
        }

        float v2 = m_muzzleVelocity * m_muzzleVelocity;
        float subV = Mathf.Sqrt(radical);
        launchPitch = Mathf.Atan2(v2 - subV, m_gravity * xzDist) * Mathf.Rad2Deg;
        // adjust yaw according to random error
        launchYaw = launchYaw + pitchErrorDegrees;
        // Wraps a negative yaw into 0 to 360.
        if (launchYaw < 0.0f)
        {
            launchYaw = 360.0f + launchYaw;
        }

        return true;
    }

    public bool CanFire()
    {
        return m_currentCooldown <= float.Epsilon;
    }

    public float GetTimeOfFlight(Vector3 targetPos)
    {
        Vector3 distVec = targetPos - m_muzzleTransform.position;
        // Repeats the FireDeckGun set-up but only returns 2·vy/g, with no extra second, or 0 when
        // out of reach. The random perturbation means repeated calls can differ.
        float launchYaw = Mathf.Atan2(distVec.x, distVec.z) * Mathf.Rad2Deg;

        targetPos -= m_muzzleTransform.position;
        float yDist = targetPos.y;
        targetPos.y = 0;
        float xzDist = targetPos.magnitude;

        float launchPitch = 0;
        if (!ComputeTrajectory(xzDist, yDist, ref launchPitch, ref launchYaw))
        {
            return 0.0f;
        }

        return 2.0f * (Mathf.Sin(launchPitch * Mathf.Deg2Rad) * m_muzzleVelocity / m_gravity);
    }
}
