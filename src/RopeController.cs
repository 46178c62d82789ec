/*
 * Builds a physical rope between pointA and pointB as a chain of rigidbodies, each held to the one
 * before it by a FixedJoint, and draws it with the LineRenderer. BuildRope sizes the chain from
 * the endpoint distance and calls AddGameObject for each link, then puts the links to sleep after
 * 0.4 seconds. While drawRope is set, Update copies each link's position into the line, and the
 * visibility callbacks turn this drawing on and off. DeactivateRope fades the line material out in
 * a coroutine and then disables the object. The line field must be assigned before BuildRope runs.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(LineRenderer))]
public class RopeController : MonoBehaviour
{
	public GameObject pointA;
	public GameObject pointB;
	bool rope = false;
	public float ropeDrag;
	public float ropeAngularDrag;
	public float resolution = 2f;
	public float ropeMass = 0.1f;
	Vector3[] segmentPos;
	GameObject[] ropeGameObjects;
	CapsuleCollider[] ropeColliders;
	internal FixedJoint[] ropeJoints;
	public LineRenderer line;
	int segments;
	public int iterationCount = 50;
	internal bool ropeActive = true;
	public PhysicMaterial physicMaterial;
	public float colliderRadius = 0.05f;
	public float colliderHeight = 0.6f;
	public int colliderDirection = 0;
	public Vector3 jointAxis = new Vector3 (1f,0,0);
	public Vector3 jointAnchor= new Vector3(0,0,0);
	public Transform thisTransform;
	bool drawRope = false;
	private float currentFade;

	
	/// <summary>
	/// In edit mode only, this keeps the line drawn straight between the two endpoints so the rope
	/// can be placed in the scene.
	/// </summary>
	void OnDrawGizmos(){
        if(!Application.isPlaying){
			if(pointA != null && pointB != null){
				line = gameObject.GetComponent<LineRenderer>();
				line.SetPosition(0, pointA.transform.position);
				line.SetPosition(1, pointB.transform.position);
			}
		}
	}

	public void Awake(){
		OwnAwake();
	}

	void OwnAwake(){
		if(thisTransform == null){
			thisTransform = transform;
		}
	}

    public void Update()
    {
        OwnUpdate();
    }

    void OwnUpdate()
	{
	    // The Vector2 sets z to zero, so the line lies flat in the z = 0 plane. Each point is
	    // raised 0.04 above its link.
	    if (drawRope)
	    {
	        for (int i = 0; i < segments; i++)
	            line.SetPosition(i, new Vector2(ropeGameObjects[i].rigidbody.position.x, ropeGameObjects[i].rigidbody.position.y + 0.04f));
        }
        
	}

    public void OnBecameVisible()
    {
        OnVisible();
    }

    private void OnVisible()
    {
        // Drawing resumes only after BuildRope has set rope and only in the level scene.
        if (rope && GameManager.instance.gameScene == gameScenes.level)
        {
            drawRope = true;
        }
    }

    public void OnBecameInvisible()
    {
        OnInvisible();
    }

    private void OnInvisible()
    {
        if (rope)
        {
            drawRope = false;
        }
    }

    public void Sleep()
    {
        for (var i = 0; i < segments; i++)
               if(!ropeGameObjects[i].rigidbody.IsSleeping())   
                   ropeGameObjects[i].rigidbody.Sleep();
    }

	void WakeUp()
    {
        for (var i = 0; i < segments; i++)
		    if(ropeGameObjects[i].rigidbody.IsSleeping())    
			    ropeGameObjects[i].rigidbody.WakeUp();
	}

    internal void BuildRope()
    {
        // The link count is the distance times resolution, truncated. For example, a distance of 5
        // with resolution 2 gives 10 links, spaced one ninth of the span apart.
        segments = (int)(Vector3.Distance(pointA.transform.position, pointB.transform.position) * resolution);
        line.SetVertexCount(segments);
        segmentPos = new Vector3[segments];
        ropeGameObjects = new GameObject[segments];
        ropeColliders = new CapsuleCollider[segments];
        ropeJoints = new FixedJoint[segments];
        segmentPos[0] = pointA.transform.position;
        segmentPos[segments - 1] = pointB.transform.position;

        var numSegments = segments - 1;
        var segmentDistance = (pointB.transform.position - pointA.transform.position) / numSegments;

        for (var i = 0; i < segments; i++)
        {
            segmentPos[i] = segmentDistance*i + pointA.transform.position;

            // The two end slots reuse pointA and pointB, so they also get a rigidbody, a collider
            // and a joint from AddGameObject.
            if (i == 0)
                ropeGameObjects[0] = pointA;
            else
            {
                if (i == ropeGameObjects.Length - 1)
                    ropeGameObjects[ropeGameObjects.Length - 1] = pointB.gameObject;
                else
                    ropeGameObjects[i] = new GameObject("Joint_" + i);
            }
            AddGameObject(i);
        }
        // Sleep stops the links until something wakes them.
        Invoke("Sleep", 0.4f);
        
        drawRope = true;
    }

    void AddGameObject (int i)
	{

		ropeGameObjects[i].transform.parent = transform;
		ropeGameObjects[i].layer = gameObject.layer;
		var rigid = ropeGameObjects[i].AddComponent<Rigidbody>();
		rigid.drag = ropeDrag;
		rigid.angularDrag = ropeAngularDrag;
		// Mass grows with the link count. For example, 10 links give each body a mass of 0.3.
		rigid.mass = ropeGameObjects.Length * 0.03f;
		rigid.sleepVelocity = 1f;
		rigid.sleepAngularVelocity = 1f;
		rigid.solverIterationCount = iterationCount;
		rigid.useGravity = true;

	    // Locking z position and x/y rotation keeps every link moving only in the x-y plane.
	    rigid.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
            
		var collider = ropeGameObjects[i].AddComponent<CapsuleCollider>();
		collider.radius = colliderRadius;
		collider.height = colliderHeight;
		collider.direction = colliderDirection;
		collider.material = physicMaterial;
		ropeColliders[i] = collider;

		var joint =  ropeGameObjects[i].AddComponent<FixedJoint>();
		joint.axis = jointAxis;
		joint.anchor = jointAnchor;

		ropeJoints[i] = joint;
		ropeGameObjects[i].transform.position = segmentPos[i];

		// Link 1 joins to pointA's rigidbody, added when i was 0, and later links join to the link
		// before them. Link 0's joint has no connected body, so Unity anchors it to the world.
		if(i == 1)
			joint.connectedBody = pointA.rigidbody;

	    else if (i > 1 && i < ropeGameObjects.Length)
				joint.connectedBody = ropeGameObjects[i-1].rigidbody;

        rope = true;

	}

    internal void DeactivateRope()
    {
        ropeActive = false;
        for (var i = 0; i < ropeGameObjects.Length; i++)
        {
            ropeGameObjects[i].layer = 0;
            // Every collider height is reset to 0.6, whatever colliderHeight held.
            ropeColliders[i].height = 0.6f;

        }
        StartCoroutine(FadeOut());

    }

    IEnumerator FadeOut()
    {
        currentFade = 1f;
        PrefabManager.instance.ropeMaterialFade.SetFloat("_Fade",1);
        line.sharedMaterial = PrefabManager.instance.ropeMaterialFade;
        // After a 1.1 second hold, the fade drops by 0.3 every 0.03 seconds: 1, 0.7, 0.4, 0.1,
        // then -0.2, where the loop ends.
        yield return new WaitForSeconds(1.1f);
        while(currentFade > 0f)
        {
            currentFade -= 0.3f;
            line.sharedMaterial.SetFloat("_Fade", currentFade);
            yield return new WaitForSeconds(0.03f);
        }
           
        DeActivate();
    }

    void DeActivate()
    {
        drawRope = false;
        thisTransform.gameObject.SetActive(false);
    }


}
