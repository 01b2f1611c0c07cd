/*
 * Launches a physics particle upward and to a random side, then adds an extra downward pull each
 * frame. It fades near GameSetting.GameEnd and is destroyed one unit below it.
 */
using UnityEngine;
using UnityEngine.UI;

public class parcontrol : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public Rigidbody2D rb;
    private float rndX;
    private float rndY;
    private float speedByTime;
 

    void Start()
    {
        Fall();
    }
    void Fall()
    {
        
        // speedByTime is 1 at normal time scale and 2 × timeScale above it, and it divides the
        // extra pull; at timeScale 2 the pull is a quarter.
        if(Time.timeScale.Equals(1)){
            speedByTime = 1;
        }
        else if(Time.timeScale > 1){
            speedByTime = 2f * Time.timeScale;
        }
        var rnd = Random.Range(0.0f,1);
        rndX = 0;
        if (rnd >= 0.5) {
            // Horizontal speed is the floor of 60 to 85 percent of VeloXMax, with the sign chosen
            // by rnd; VeloXMax 10 gives 6, 7 or 8.
            rndX = Mathf.Floor(Random.Range(0.6f,0.85f)*GameSetting.VeloXMax);
        }
        else
        {
            rndX = -Mathf.Floor(Random.Range(0.6f,0.85f) * GameSetting.VeloXMax);
        }
        rndY = Random.Range(20f, 30f);
        rb.velocity = new Vector2(rndX, rndY)*GameSetting.particleSpeed*Time.deltaTime;
    }
    void Update()
    {
        rb.velocity -= new Vector2(0f,5f)*Time.deltaTime*(GameSetting.particleNormalSpeed / speedByTime);
                    
        if (transform.position.y <= GameSetting.GameEnd - 1)
        {
            Destroy(gameObject);
        }
        else if (transform.position.y <= GameSetting.GameEnd + .5f)
        {
            // Alpha drops 1.5 per second below GameEnd + 0.5, so full alpha fades out in about
            // 0.67 seconds.
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, spriteRenderer.color.a - 1.5f * Time.deltaTime);
        }

        
    }
}
