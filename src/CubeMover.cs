/*
 * Moves the object by its per-axis speeds every frame, also in the editor. Once it is maxMovement
 * away from the last turning point, it reverses and that point becomes the new start.
 */
using UnityEngine;
[ExecuteInEditMode]
public class CubeMover : MonoBehaviour
{
	public float maxMovement = 10.0f;
	public float xSpeed;
	public float ySpeed;
	public float zSpeed;
	
	private Vector3 startPos = Vector3.zero;
	private bool forward = true;
	void Start()
	{
		startPos = transform.position;
	}
	
	void Update()
	{
		Vector3 tempPos = transform.position;
		tempPos.x+=(xSpeed * Time.deltaTime)*(forward?1:-1);
		tempPos.y+=(ySpeed * Time.deltaTime)*(forward?1:-1);
		tempPos.z+=(zSpeed * Time.deltaTime)*(forward?1:-1);
		transform.position = tempPos;

		if (Vector3.Distance(startPos, tempPos) >= maxMovement)
		{
			forward = !forward;
			startPos = transform.position;
		}
	}
}
