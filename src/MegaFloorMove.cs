using UnityEngine;

[ExecuteInEditMode]
public class MegaFloorMove : MonoBehaviour {
	public float		speed;
	public float		time;
	public float		ypos;
	public float		amp		 = 1.0f;

	public Vector3		pos		 = Vector3.zero;
	
	// Use this for initialization
	void Start () {
		pos = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		time  += (Time.deltaTime*speed);
		Vector3 p = pos;
		// Only the height moves: y swings between ypos - amp and ypos + amp, while x and z stay
		// where Start found them.
		p.y    = ypos + (Mathf.Sin(time) * amp);
		transform.position = p;
	}
}
