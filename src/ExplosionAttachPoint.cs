using UnityEngine;

// Marks a point on a ship where SinkShip sets off secondary explosions while the ship sinks.
public class ExplosionAttachPoint : MonoBehaviour
{
}
