/*
 * Drifts the object at a constant velocity whose x and y parts are picked once at start, in units
 * per second.
 */
using UnityEngine;

public class ParMouseClicked : MonoBehaviour
{
    private float rndX;
    private float rndY;
    void Start()
    {
        rndX = Random.Range(-0.5f, 0.8f);
        rndY = Random.Range(-0.6f, 0.7f);
    }

    void Update()
    {
        transform.position += new Vector3(rndX * Time.deltaTime, rndY * Time.deltaTime);
    }
}
