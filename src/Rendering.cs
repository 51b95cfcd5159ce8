/*
 * Static helpers that switch renderers and colliders across a whole hierarchy, and estimate an
 * object's on-screen height in pixels as seen by the current camera.
 */
using UnityEngine;

// Functions I thought might be useful that can be called from anywhere to do things with the rendering engine.
public static class Rendering {

    // Get a gameobjects renderer and turn it on or off
    public static void SetRendererState( GameObject obj, bool state, bool includeColliders ) {
        if ( !obj ) {
            return;
        }
        
        // GetComponentsInChildren includes components on the object itself as well as on its
        // descendants.
        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
        foreach ( Renderer r in renderers ) {
            r.enabled = state;
        }

        // Only box, capsule and mesh colliders are toggled; other collider types keep their state.
        if ( includeColliders ) { 
            BoxCollider[] boxColliders = obj.GetComponentsInChildren<BoxCollider>();
            foreach ( BoxCollider bc in boxColliders ) {
                bc.enabled = state;
            }
            CapsuleCollider[] capsuleColliders = obj.GetComponentsInChildren<CapsuleCollider>();
            foreach ( CapsuleCollider cc in capsuleColliders ) {
                cc.enabled = state;
            }
            MeshCollider[] meshColliders = obj.GetComponentsInChildren<MeshCollider>();
            foreach ( MeshCollider mc in meshColliders ) {
                mc.enabled = state;
            }
        }
    }

    public static void SetRendererState( GameObject obj, bool state ) { 
        SetRendererState( obj, state, true );
    }
    
    public static float GetScreenSize( Transform target ) {
		Camera cam = CameraSelect.m_currentCamera.camera;
		float objSizeInUnits = target.collider.bounds.extents.magnitude;
		float distToObjInUnits = Vector3.Distance( target.position, cam.transform.position );
		// Treats the bounds' extents length as a radius and divides it by the distance to get an
		// angle in degrees. For example, a radius of 2 at a distance of 100 gives about 1.15
		// degrees.
		float relAngularSize = objSizeInUnits / distToObjInUnits * Mathf.Rad2Deg;
		// Converts degrees to pixels by the angle's share of the vertical field of view.
		// Continuing the example, a 60-degree view on a 1080-pixel screen gives about 20.6 pixels.
		float pixelSize = relAngularSize * Screen.height / cam.fieldOfView;
		return pixelSize;
	}
}
