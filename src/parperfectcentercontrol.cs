/*
 * Grows the object from zero scale at 20 × scale per second and destroys it after 0.3 seconds, by
 * which point scale 1 has reached about 6.
 */
using UnityEngine;

public class parperfectcentercontrol : MonoBehaviour
{
    private float timer;
    public float scale = 1;
    void Start()
    {
        transform.localScale = new Vector3(0f, 0f, 0f);
    }

    void Update()
    {            
        timer +=Time.deltaTime;
        transform.localScale += new Vector3(scale, scale, scale) * 20*Time.deltaTime;
        if(timer > .3f)
        {
            Destroy(gameObject);
        }
        
       
    }
}
