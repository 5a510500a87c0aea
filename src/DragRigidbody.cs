/*
 * Lets the user drag physics objects across a horizontal plane with the mouse or a single touch,
 * by joining the hit rigidbody to a hidden kinematic body through a spring joint. Update raycasts
 * from the press point and starts DragObject, which moves that body along the pointer ray each
 * frame until release. The last dragged body is kept so rotateLeft and rotateRight can turn it.
 */
using UnityEngine;
using System.Collections;

public class DragRigidbody : MonoBehaviour
{
    public float spring;
    public float damper;
    public float drag;
    public float angularDrag;
    public float distance;
    public bool attachToCenterOfMass;
	public bool disabled;
	public Camera myCamera;
	public GameObject markerObject;
    private Rigidbody lastObject;
    private SpringJoint springJoint;

    private float firstY;
    private Rigidbody body;  
 
    /// <summary>
    /// Start resets the tuning fields, replacing any values set in the Inspector.
    /// </summary>
    void Start()
    {
        spring = 50.0f;
        damper = 5.0f;
        drag = 4.0f;
        angularDrag = 5.9f;
        distance = 0.1f;
        attachToCenterOfMass = false; 
        firstY = 0.0f;
        disabled = false;
    }
    
    void Update()
    {
    	if(disabled)
    	{
    		return;
    	}
        // Goes on only in the frame a mouse press or a single touch begins.
        if (!Input.GetMouseButtonDown(0) && (Input.touchCount != 1 || Input.touches[0].phase != TouchPhase.Began))
            return;
        Vector3 pos = new Vector3(0, 0, 0);
        if (Input.GetMouseButtonDown(0))
        {
        	pos = Input.mousePosition;
        } 
        
        // A single touch overrides the mouse position when both are present.
        if (Input.touchCount == 1)
        {
       		pos = Input.touches[0].position;
        }
        
        // Ignores presses in the outer 8% on each side: on a 1000-pixel-wide screen, x below 80 or
        // above 920 is skipped.
        if(pos.x < (Screen.width * 0.08) || pos.x > (Screen.width * 0.92))
        {
        	return;
        }

        RaycastHit hit;
        if (!Physics.Raycast(myCamera.ScreenPointToRay(pos), out hit, 20000.0f))
            return;
        if (!hit.rigidbody || hit.rigidbody.isKinematic)
            return;

        // The dragger object is created once and reused; it is kinematic, so only this script
        // moves it.
        if (!springJoint)
        {
            GameObject go = new GameObject("Rigidbody dragger");
            body = go.AddComponent<Rigidbody>();
            springJoint = go.AddComponent<SpringJoint>();
            body.isKinematic = true;
        }

        springJoint.transform.position = hit.point;
            
        if (attachToCenterOfMass)
        {
            Vector3 anchor = transform.TransformDirection(hit.rigidbody.centerOfMass) + hit.rigidbody.transform.position;
            anchor = springJoint.transform.InverseTransformPoint(anchor);
            springJoint.anchor = anchor;
        }
        else
        {
            springJoint.anchor = Vector3.zero;
        }
        
        Ray r = myCamera.ScreenPointToRay(pos);
        // Records the height of the grab point, which DragObject uses to correct the ray distance.
        firstY = r.GetPoint(hit.distance).y;

        springJoint.spring = spring;
        springJoint.damper = damper;
        springJoint.maxDistance = distance;
        springJoint.connectedBody = hit.rigidbody;

        // While held, the body cannot move vertically or rotate, so it slides at its current
        // height.
        springJoint.connectedBody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
        StartCoroutine("DragObject", hit.distance);
    }
    
    IEnumerator DragObject(float distance)
    {
        // The body's own drag values are saved here and put back after release.
        float oldDrag = springJoint.connectedBody.drag;
        float oldAngularDrag = springJoint.connectedBody.angularDrag;
        springJoint.connectedBody.drag = drag;
        springJoint.connectedBody.angularDrag = angularDrag;
        
        if(springJoint.connectedBody)
        {
    		lastObject = springJoint.connectedBody;
    		if(markerObject != null)
    		{
    			// Moves the marker onto the grabbed object, just below its origin.
    			markerObject.transform.parent = lastObject.gameObject.transform;
    			markerObject.transform.localPosition = new Vector3(0, -0.010f, 0);
    		}
        }       
        
        // The mouse loop runs only off Android and iOS; touches are followed by the next loop.
        while (Input.GetMouseButton(0) && (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer))
        {
            var ray = myCamera.ScreenPointToRay(Input.mousePosition);
            Vector3 post = ray.GetPoint(distance);
            // Pushes the target along the ray by twice the height difference: if the point at the
            // grab distance is 0.5 above firstY, the target sits 1.0 further along the ray.
            springJoint.transform.position = ray.GetPoint(distance + (post.y - firstY) * 2);           
            yield return 0;
        }

        while (Input.touchCount == 1)
        {        
            var ray = myCamera.ScreenPointToRay(Input.touches[0].position);
            Vector3 post = ray.GetPoint(distance);
            springJoint.transform.position = ray.GetPoint(distance + (post.y - firstY) * 2);           
            yield return 0;
		}
		       
        if(springJoint.connectedBody)
        {
        	lastObject = springJoint.connectedBody;
        	if(markerObject != null)
        	{
        		markerObject.transform.parent = lastObject.gameObject.transform;
    			markerObject.transform.localPosition = new Vector3(0, -0.010f, 0);
        	}
	        // On release the old drag is restored and all motion is frozen, so the object stays
	        // where it was dropped until grabbed again.
	        springJoint.connectedBody.drag = oldDrag;
	        springJoint.connectedBody.angularDrag = oldAngularDrag;
	     	springJoint.connectedBody.constraints = RigidbodyConstraints.FreezeAll;
	        springJoint.connectedBody = null;
        }       
    }
    
    Camera FindCamera()
    {
        if (camera)
            return camera;

        return Camera.main;
    }
    
    public void disableMove()
    {
    	disabled = true;	
    }
    
    public void enableMove()
    {
    	disabled = false;
    }
    
    /// <summary>
    /// Turns the last dragged object 15 degrees about Y; does nothing before any drag.
    /// </summary>
    public void rotateLeft()
    {
    	if(lastObject != null)
		{
			Debug.Log(lastObject.name);
			lastObject.transform.Rotate(new Vector3(0, 15, 0));
		}
    }
    
    public void rotateRight()
    {
    	if(lastObject != null)
		{
			Debug.Log(lastObject.name);
			lastObject.transform.Rotate(new Vector3(0, -15, 0));
		}
    }
}
