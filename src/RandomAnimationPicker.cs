/*
 * At start, plays the Animator at a random speed between 0.5 and 1.5 and sets Idle to 1 or 2.
 */
using UnityEngine;

public class RandomAnimationPicker : MonoBehaviour
{
	private Animator anim;
	private int AnimChoose;
	private float speed;
	
	// Use this for initialization
	void Start () 
	{
		anim = GetComponent<Animator>();
		anim.speed = speed = 1.0f * Random.Range(0.5f, 1.5f);
		AnimChoose = Random.Range (1, 3);
		anim.SetInteger("Idle", AnimChoose);
	}
}
