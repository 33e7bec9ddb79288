using UnityEngine;

public class PlayCameraController : MonoBehaviourSingleton<PlayCameraController>
{
    [SerializeField]
    private GameObject Target;     //Target to follow
    [SerializeField]
    private Vector4 boundary;

    [SerializeField]
    private float DistanceZ;        //Distance between the camera and the target in the z-axis
    [SerializeField]
    private float DistanceX;        //Distance between the camera and the target in the x-axis
    [SerializeField]
    private float SmoothTime;

    private GameObject Player;  //Camera's target player


    private float zVelocity;        //Current velocity, this value is modified by the function every time you call it.
    private float xVelocity;        //Current velocity, this value is modified by the function every time you call it.

    //vibrate
    bool shakeMode;
    public float shakeTime = 0.05f;
    public float shakeAmount = 0.3f;
	float updateTime = 0;
    Vector3 originalPos;

    Vector3 initPos;

    private Camera camera;
    private bool setTargetEnable = false;

    private void Awake()
    {
        initPos = transform.position;
        camera = GetComponent<Camera>();
    }

	// Use this for initialization
    void Start()
    {
        
    }

    public Camera GetCamera
    {
        get { return camera; }
    }

    public void SetCharacter(GameObject character)
    {
        Player = character;
    }

    public void ResetPosition()
    {
        transform.position = initPos;
    }

    public void SetTargetEnable(bool enable)
    {
        setTargetEnable = enable;
    }

    // Update is called once per frame
    void Update()
    {
        if (setTargetEnable == false)
            return;

        if (shakeMode)
        {
			updateTime += Time.deltaTime;
			if(updateTime > shakeTime)
			{
				shakeMode = false;
				transform.position = originalPos;
			}
			else
				transform.position = originalPos + Random.insideUnitSphere * shakeAmount;
        }
        else if (Target != null)
        {
            float posX = Target.transform.position.x + DistanceX; //Calculate the target x-axis
            float posZ = Target.transform.position.z + DistanceZ; //Calculate the target z-axis
            float posY = transform.position.y;     //Keep camera y-axis

            if (posX < boundary.x)
                posX = boundary.x;
            if (posX > boundary.y)
                posX = boundary.y;
            if (posZ < boundary.z)
                posZ = boundary.z;
            if (posZ > boundary.w)
                posZ = boundary.w;
            //Update the camera position (x, z) based on the followed person and the calculate, in y-axis we don't use the SmoothDamp function so the camera can move freely in that axis 
            float newPosX = Mathf.SmoothDamp(transform.position.x, posX, ref xVelocity, SmoothTime);    //Create a new x position for the camera
            float newPosZ = Mathf.SmoothDamp(transform.position.z, posZ, ref zVelocity, SmoothTime);    //Create a new z position for the camera
            transform.position = new Vector3(newPosX, posY, newPosZ);                                   //Create a new camera position based on the target position, the y-axis of the camera and the new x-axis and z-axis
        }
    }

    public void Shake()
    {
        shakeMode = true;
        updateTime = 0;
        originalPos = transform.position;
    }
}
