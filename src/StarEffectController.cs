/*
 * Pops a UI star at a random anchored position with random opacity. It scales up from zero for
 * half a second, shrinks for the next half, and destroys itself after one second.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarEffectController : MonoBehaviour
{
    private float rndScale;
    private float rndOpacity;
    private float rndSpeedY;
    private float timer;
    void Start()
    {
        timer = 0;
        rndScale = Random.Range(.6f, 1);
        // This is the int overload, so alpha falls between 90 and 254 and fits the byte cast.
        rndOpacity = Random.Range(90, 255);
        transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(Random.Range(-200, 200), Random.Range(-100, 300), 0);
        // Starting from zero, growth of 1.6 per second peaks near 0.8 at half a second.
        transform.GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
        transform.GetComponent<Image>().color = new Color32(255, 255, 255, (byte)rndOpacity);
    }

    void Update()
    {
        timer += Time.deltaTime;
        if(timer > 1)
        {
            Destroy(gameObject);
        }
        else if(timer < .5f)
        {
            // Grows 1.6 per second for half a second, then shrinks as fast back to zero when it is
            // removed at one second.
            transform.GetComponent<RectTransform>().localScale += new Vector3(.2f, .2f, .2f)*8*Time.deltaTime;
        }
        else
        {
            transform.GetComponent<RectTransform>().localScale -= new Vector3(.2f, .2f, .2f) * 8 * Time.deltaTime;
        }
    }
}
