/*
 * Spawns one copy of par under particles about once a second; resetting timer to zero drops any
 * time past the second.
 */
using UnityEngine;

public class ParticleMainmenu : MonoBehaviour
{
    public Transform particles;
    public GameObject par;
    private float timer;
    void Update()
    {
        timer += Time.deltaTime;
       if(timer > 1)
        {
            Instantiate(par, particles);
            timer = 0;
        }
        
    }
}
