using UnityEngine;

public class Spin : MonoBehaviour {

	[SerializeField]
	float _speed = 1f;
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		// _speed is degrees per second about Z; 90 gives a quarter turn each second.
		transform.Rotate(0f, 0f, _speed * Time.deltaTime);
	}
}
