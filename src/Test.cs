/*
 * Pushes the object's Rigidbody2D with a force of (10, 20) at start. After that, each arrow key
 * press adds a force of 10 up, right or left and logs the direction.
 */
using UnityEngine;

public class Test : MonoBehaviour
{

	void Start ()
	{
		Vector2 a = new Vector2(1,2);
		GetComponent<Rigidbody2D>().AddForce( a * 10.0f );
	}

	void Update ()
	{
		if ( Input.GetKeyDown( KeyCode.UpArrow ) ) {
			Debug.Log("上");
			GetComponent<Rigidbody2D>().AddForce( Vector2.up * 10.0f );
		}
		if ( Input.GetKeyDown( KeyCode.RightArrow ) ) {
			Debug.Log("右");
			GetComponent<Rigidbody2D>().AddForce( Vector2.right * 10.0f );
		}
		if ( Input.GetKeyDown( KeyCode.LeftArrow ) ) {
			Debug.Log("左");
			GetComponent<Rigidbody2D>().AddForce( Vector2.right * -10.0f );
		}

	}
	
	void FixedUpdate()
	{
	}
}
