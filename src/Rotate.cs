using UnityEngine;
using UnityEngine.UI;

public class Rotate : MonoBehaviour
{
    public float speed;

    // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        // Speed is degrees per second around Y, independent of frame rate.
        transform.Rotate(new Vector3(0, speed * Time.deltaTime, 0));
    }
}
