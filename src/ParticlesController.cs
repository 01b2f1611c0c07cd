/*
 * Emits a short burst of colored sprite particles around this object. Run, or pressing A, starts a
 * coroutine that spawns 5 or 6 copies of par 0.02 seconds apart. Each copy gets a small random
 * offset, a random color from color and a random scale, and is parented to this transform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticlesController : MonoBehaviour
{

    private ParticleSystem particle;
    public GameObject par;
    /// <summary>
    /// Must hold at least one color, since each particle picks an index from it at random.
    /// </summary>
    public Color32[] color;
    public void Run()
    {
        StartCoroutine(StartParticles());
    }

    public void ParticlePerfect()
    {
    }

    public void Start()
    {
    }

    IEnumerator StartParticlePerfect()
    {
        int num = Random.Range(5, 7);
        for (int i = 0; i < num; i++)
        {
            yield return new WaitForSeconds(0.02f);
            GameObject go = Instantiate(par, new Vector3(this.transform.position.x + Random.Range(0f, 0.2f), this.transform.position.y + Random.Range(0f, 0.15f), this.transform.position.z), Quaternion.identity);
            go.GetComponent<SpriteRenderer>().color = color[Random.Range(0,color.Length)];
            var rndS = Random.Range(0.4f, 0.8f);
            go.transform.localScale = new Vector3(rndS,rndS,rndS);
            go.transform.parent = this.transform;
        }
    }
    IEnumerator StartParticles()
    {
        // The int overload of Random.Range excludes its upper bound, so num is 5 or 6.
        int num = Random.Range(5, 7);
        for (int i = 0; i < num; i++)
        {
            yield return new WaitForSeconds(0.02f);
            GameObject go = Instantiate(par, new Vector3(this.transform.position.x + Random.Range(0f,0.2f), this.transform.position.y+ Random.Range(0f,0.2f), this.transform.position.z), Quaternion.identity);
            go.GetComponent<SpriteRenderer>().color = color[Random.Range(0, color.Length)];
            var rndS = Random.Range(0.4f, 0.8f);
            go.transform.localScale = new Vector3(rndS, rndS, rndS);
            // Setting the parent after placing the copy at a world position keeps that position,
            // and later moves of this object carry it along.
            go.transform.parent = this.transform;
        }
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            StartCoroutine(StartParticles());
        }
    }
}
