/*
 * Drives a ship's sinking once it is added to the ship. It moves the whole hierarchy onto the
 * Ignore Raycast layer, picks either a roll or a pitch target, and schedules a flare and random
 * secondary explosions. Each frame, Update tilts the ship and lowers it, slowly until a
 * difficulty-scaled delay ends and then ever faster. It spawns debris below -40 and destroys the
 * ship below -100.
 */
using UnityEngine;
using System.Collections;


public class SinkShip : MonoBehaviour
{

  private ShipInfo m_shipInfo;
  private float m_rollTime;
  private float m_rollRate;
  private float m_pitchRate;
  private float m_rollTimer;
  private float m_sinkDelay;
  private float m_sinkSpeed;
  private float m_slowsinkspeed = 0.02f;
  private float m_fastsinkspeed = 5f;
  private bool m_soundPlaying;
  private bool m_debrisSpawned;

  private ArrayList m_explosionAttachPoints = new ArrayList();


  void Start()
  {
    m_shipInfo = GetComponent<ShipInfo>();
    ClearLayer();

    m_rollTimer = 0;
    int roll = 0;
    int pitch = 0;
    // Integer Random.Range excludes its upper bound, so selector is 1 or 2 and exactly one of roll
    // or pitch is set.
    int selector = Random.Range(1, 3);
    if (selector == 1)
    {
      roll = Random.Range(-180, 180);
    }
    else if (selector == 2)
    {
      pitch = Random.Range(-60, 60);
    }

    m_sinkDelay = Random.Range(7f, 14f);
    // The delay and roll time are multiplied by the difficulty's enum index plus one, so a 10 s
    // delay at index 1 becomes 20 s.
    m_sinkDelay *= (int)GameSettings.Instance.m_difficulty + 1;
    m_rollTime = Random.Range(10f, 20f);
    m_rollTime *= (int)GameSettings.Instance.m_difficulty + 1;

    m_rollRate = roll / m_rollTime;
    m_pitchRate = pitch / m_rollTime;

    // Explosions
    foreach (ExplosionAttachPoint o in GetComponentsInChildren<ExplosionAttachPoint>())
      m_explosionAttachPoints.Add(o);

    if (m_explosionAttachPoints.Count > 0)
    {
      float delayTime = Random.Range(1f, 7f);
      // Integer range, so between zero and one fewer than the number of attach points. Each
      // explosion is scheduled 1–7 s after the previous one.
      int numExplosions = Random.Range(0, m_explosionAttachPoints.Count);

      for (int i = 1; i <= numExplosions; i++)
      {
        StartCoroutine(SpawnSecondaryExplosion(delayTime));
        delayTime += Random.Range(1f, 7f);
      }
    }

    // Throw a flare
    StartCoroutine(LaunchFlare(Random.Range(2f, 5f)));

    Debug.Log(gameObject.name + " says: I'm Sinking! Roll to " + roll + ", Pitch to " + pitch + " over " + m_rollTime + " seconds.");
    Notifications.NotifyPlayer("Ship sunk!", m_shipInfo.Type + " " + m_shipInfo.Name + " is going down.");
  }

  void ClearLayer()
  {
    // Ignore Raycast layer
    SetLayerRecursively(m_shipInfo.gameObject, 2);
  }

  void SetLayerRecursively(GameObject obj, int newLayer)
  {
    obj.layer = newLayer;
    foreach (Transform child in obj.transform)
      SetLayerRecursively(child.gameObject, newLayer);
  }

  private IEnumerator LaunchFlare(float delayTime)
  {
    yield return new WaitForSeconds(delayTime);
    FXManager.Instance.AddFXAtPosition(FXManager.FxType.StarFlare, transform.position);
  }

  private IEnumerator SpawnSecondaryExplosion(float delayTime)
  {
    yield return new WaitForSeconds(delayTime);

    if (m_explosionAttachPoints.Count == 0) yield break;

    ExplosionAttachPoint explosionPoint = (ExplosionAttachPoint)m_explosionAttachPoints[Random.Range(0, m_explosionAttachPoints.Count)];

    // Points already below the water line give no explosion but are still removed, so no point is
    // used twice.
    if (explosionPoint.transform.position.y >= 0)
    {
      Transform explosion = FXManager.Instance.AddFXAtPosition(FXManager.FxType.Explosion01, explosionPoint.transform.position);
      SoundManager.Instance.PlayClipAtPosition(explosionPoint.transform.position, "Explosion", 3000);
      explosion.parent = gameObject.transform;
      m_shipInfo.AddFireFX(explosion);
    }

    m_explosionAttachPoints.Remove(explosionPoint);
  }

  void Update()
  {
    m_rollTimer += Time.deltaTime;
    // The rotation factor ramps with elapsed time and caps at 0.5. A roll of 90 over 20 s gives a
    // rate of 4.5 degrees per second, applied as 1.125 at 5 s and as 2.25 from 10 s on.
    float shipRotationRate = m_rollTimer / m_rollTime;

    if (shipRotationRate > .5f)
      shipRotationRate = .5f;

    transform.Rotate((m_pitchRate * shipRotationRate) * Time.deltaTime, 0, (m_rollRate * shipRotationRate) * Time.deltaTime);

    m_sinkDelay -= Time.deltaTime;
    if (m_sinkDelay < 0) m_sinkDelay = 0;
    if (m_sinkDelay > 0)
    {
      m_sinkSpeed = m_slowsinkspeed;
    }
    else
    {
      // The sound and boiling water start once, on the first frame after the delay runs out.
      if (!m_soundPlaying)
      {
        m_soundPlaying = true;
        SoundManager.Instance.PlayClipOnGameObject(gameObject, "ShipSinking01", 1500);
        Vector3 noiseSpawn = new Vector3(gameObject.transform.position.x, 0, gameObject.transform.position.z);
        Vector3 noiseOrientation = new Vector3(0, gameObject.transform.eulerAngles.y, 0);
        FXManager.Instance.AddFXAtPosition(FXManager.FxType.BoilingWater, noiseSpawn, noiseOrientation);
      }
      if (m_sinkSpeed < m_fastsinkspeed)
      {
        // Speed grows by a fixed step per frame until it reaches the fast sink speed.
        m_sinkSpeed += 0.005f;
      }
    }

    transform.localPosition -= new Vector3(0, m_sinkSpeed * Time.deltaTime, 0);

    if (!m_debrisSpawned)
    {
      if (transform.position.y < -40)
      {
        FXManager.Instance.AddFXAtPosition(FXManager.FxType.Debris, transform.position);
        m_debrisSpawned = true;
      }
    }

    if (transform.position.y < -100)
      FXManager.Instance.SafeDestroy(transform);
  }
}
