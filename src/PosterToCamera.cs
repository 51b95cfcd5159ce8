using UnityEngine;

// Makes an object face the camera, to act as a Poster.
public class PosterToCamera : MonoBehaviour {

    private Camera cam;

    /// <summary>
    /// Runs every time the object renders, so it tracks whichever camera CameraSelect currently
    /// holds.
    /// </summary>
    void OnRenderObject() {
        cam = CameraSelect.m_currentCamera.GetComponent<Camera>();
        if ( cam ) {
            // Pointing along the camera's back axis makes the face parallel to the view plane
            // instead of aiming at the camera position.
            transform.LookAt( transform.position + cam.transform.rotation * Vector3.back, cam.transform.rotation * Vector3.up );
        }
    }
}
