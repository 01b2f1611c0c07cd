/*
 * A launch-and-fall particle whose launch velocity is also scaled by GameSetting.perfectSpeed and
 * whose extra downward pull is 1.2 times stronger. It fades near GameSetting.GameEnd and is
 * destroyed one unit below it.
 */
using UnityEngine;
using UnityEngine.UI;

public class parperfectcontrol : MonoBehaviour
{
    public Rigidbody2D rb;
    public SpriteRenderer spriteRenderer;
    private float rndX;
    private float rndY;
    private float speedByTime;
  

    void Start()
    {
        Fall();
    }
    void Fall()
    {

        if (Time.timeScale.Equals(1))
        {
            speedByTime = 1;
        }
        else if(Time.timeScale > 1)
        {
            speedByTime = 2f * Time.timeScale;
        }

        var rnd = Random.Range(0.0f, 1);
        rndX = 0;
        if (rnd >= 0.5)
        {
            rndX = Mathf.Floor(Random.Range(0.6f, 0.85f) * GameSetting.VeloXMax);
        }
        else
        {
            rndX = -Mathf.Floor(Random.Range(0.6f, 0.85f) * GameSetting.VeloXMax);
        }
        rndY = Random.Range(20f, 30f);
        // Multiplying by Time.deltaTime ties the launch speed to the length of the frame it spawns
        // in.
        rb.velocity = new Vector2(rndX, rndY) * GameSetting.perfectSpeed * GameSetting.particleSpeed*Time.deltaTime;
    }
    void Update()
    {
        // The pull is 6 per second times particleNormalSpeed divided by speedByTime; with
        // particleNormalSpeed 1 at timeScale 2, speedByTime is 4 and the pull is 1.5 per second.
        rb.velocity -= new Vector2(0f, 5f) * 1.2f * Time.deltaTime*(GameSetting.particleNormalSpeed/speedByTime);

        if (transform.position.y <= GameSetting.GameEnd - 1)
        {
            Destroy(gameObject);
        }
        else if (transform.position.y <= GameSetting.GameEnd + .5f)
        {
            // The fade applies only between GameEnd + 0.5 and GameEnd − 1, at 1.5 alpha per
            // second.
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, spriteRenderer.color.a - 1.5f * Time.deltaTime);
        }
    }
}
