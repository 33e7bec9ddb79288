using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs in edit mode too, so quads resize in the editor view.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]

public class CameraOverlay : MonoBehaviour
{
    private List<Transform> quads;

    // Use this for initialization
    void Start()
    {
        // GetComponentsInChildren walks the whole hierarchy; only direct children are kept, so a
        // quad nested under another is not sized on top of its parent's scale.
        Transform[] children = gameObject.GetComponentsInChildren<Transform>();
        if (children.Length > 0)
        {
            foreach (Transform child in children)
            {
                if (child.parent == transform) //You will get parent too with GetComponentsInChildren, so exclude it
                {
                    if (quads == null)
                        quads = new List<Transform>();

                    quads.Add(child);
                }
            }
        }

        // quads stays null when there are no children, and Update then does nothing.
        if (quads == null || !GetComponent<Camera>())
        {
            Debug.Log("This script must be attached to Camera. Camera must have at least one Quad Transform as a child");
            return;
        }

    }

    // Update is called once per frame
    void Update()
    {
        if (GetComponent<Camera>() && quads != null)
        {
            quads.RemoveAll(quad => quad == null);
            if (GetComponent<Camera>().orthographic)
            {
                // View height is twice orthographicSize and width follows the screen aspect; size
                // 5 at 16:9 gives about 17.78 by 10.
                float cameraAspect = (float)Screen.width / Screen.height;
                float orthoHeight = GetComponent<Camera>().orthographicSize * 2;
                Vector3 revScale = new Vector3(orthoHeight * cameraAspect, orthoHeight, 0);

                foreach (Transform quadTransform in quads)
                {
                    quadTransform.localScale = new Vector3(revScale.x, revScale.y, 1);
                }

            }
            else
            {
                foreach (Transform quadTransform in quads)
                {
                    float distance = Vector3.Distance(quadTransform.position, GetComponent<Camera>().transform.position);
                    // Facing the camera keeps the quad square to the view, so the frustum size
                    // fits it. A quad shows its -Z side, so its forward points away from the camera.
                    quadTransform.forward = quadTransform.position - GetComponent<Camera>().transform.position;

                    // Inside the near plane the quad is moved away along its own forward, and its
                    // distance is measured again before sizing.
                    if (distance < GetComponent<Camera>().nearClipPlane)
                    {
                        quadTransform.Translate(1.1f* GetComponent<Camera>().nearClipPlane*Vector3.forward);

                        distance = Vector3.Distance(quadTransform.position, GetComponent<Camera>().transform.position);
                    }
                    // Frustum height at distance d is 2·d·tan(fov/2); at 60 degrees and d = 1 that
                    // is about 1.15.
                    float quadHeight = Mathf.Tan(GetComponent<Camera>().fieldOfView*Mathf.Deg2Rad * 0.5f) * distance * 2;
                    float quadWidth = quadHeight * GetComponent<Camera>().aspect;

                    quadTransform.localScale = new Vector3(quadWidth, quadHeight, 1);
                }
            }
        }
    }
}
