/*
 * Each frame, copies the chosen position axes and Euler rotation axes of a target transform onto
 * this object, while unchosen axes keep the values captured at Start; it deactivates itself once
 * the target is null or destroyed.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour {
    public Transform followTransform;
    public bool positionX = true;
    public bool positionY = false;
    public bool positionZ = true;

    public bool rotationY = true;
    public bool rotationX = false;
    public bool rotationZ = false;


    private Vector3 myPos;
    /// <summary>
    /// Unfollowed axes keep these starting values, since only followed axes are overwritten.
    /// </summary>
    private Vector3 myRot;

    void Start () {
        myPos = transform.position;
        myRot = transform.eulerAngles;
	}

    void Update() {
        // Deactivate when there is nothing to follow
        if (!followTransform)
        {
            // Once inactive, Update stops running, so following resumes only if something else
            // reactivates the object.
            if (gameObject.activeSelf)
                gameObject.SetActive(false);
            return;
        }

        if (positionX)
            myPos.x = followTransform.position.x;

        if (positionY)
            myPos.y = followTransform.position.y;

        if (positionZ)
            myPos.z = followTransform.position.z;

        if (rotationX)
            myRot.x = followTransform.rotation.eulerAngles.x;

        if (rotationY)
            myRot.y = followTransform.rotation.eulerAngles.y;

        if (rotationZ)
            myRot.z = followTransform.rotation.eulerAngles.z;

        transform.position = myPos;
        transform.rotation = Quaternion.Euler(myRot);
    }
}
