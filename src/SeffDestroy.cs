/*
 * Sets its object's active state from isActive on start. A non-pooled object is destroyed
 * timeDestroy seconds later, and a pooled one is only deactivated timeDestroy seconds after
 * StartSelfDestroy.
 */
using UnityEngine;

public class SeffDestroy : MonoBehaviour
{
    public bool IsPool;
    public float timeDestroy=0.3f;
    public bool isActive=true;
    void Start()
    {
        gameObject.SetActive(isActive);
        if(IsPool==false)
            Invoke("SDestroy",timeDestroy);
    }
    public void StartSelfDestroy()
    {
        if(IsPool)
            Invoke("Inactive", timeDestroy);
    }
    void Inactive()
    {
        gameObject.SetActive(false);
    }
    void SDestroy()
    {
        Destroy(gameObject);
    }
}
