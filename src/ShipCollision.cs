using UnityEngine;

// Add to a group of Colliders on ShipAnim to turn off/on collision for certain ship elements.
public class ShipCollision : MonoBehaviour {

	// If true, turn OFF collision with inner radius
	public bool m_sight;
	// If true, turn OFF collision with shells
	public bool m_shells;
	// If true, turn OFF collision with torpedoes
	public bool m_torpedoes;
	// If true, turn OFF collision with ships
	public bool m_ships;
	
	/// <summary>
	/// Walks up the parents until one has ShipInfo; the object's own ShipInfo is never checked, and
	/// null is returned at the root.
	/// </summary>
	public ShipInfo GetParentShipInfo( Transform obj ) {
		if ( obj.parent != null ) {
			ShipInfo si = obj.parent.GetComponent<ShipInfo>();
			if ( si != null ) {
				return si;
			} else {
				return GetParentShipInfo( obj.parent );
			}
		}
		return null;
	}
}
