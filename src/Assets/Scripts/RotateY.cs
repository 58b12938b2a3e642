using UnityEngine;

public class RotateY : MonoBehaviour
{
    public float speed = -100;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Degrees per second about the object's own Y axis, scaled by deltaTime.
        this.transform.Rotate(new Vector3(0, Time.deltaTime * speed, 0));
    }
}
