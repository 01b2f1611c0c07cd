/*
 * Animates a UI particle that starts at a random x near the bottom with random scale and alpha. It
 * rises slowly while fading and destroys itself once it is high enough or nearly transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParGamePlayControl : MonoBehaviour
{
    public Image img;
    private float rndSpeedY;
    private float rndOpacity;
    private float rndScale;

    void Start()
    {
        rndScale = Random.Range(.6f, 1);
        rndOpacity = Random.Range(50f, 100f);
        rndSpeedY = Random.Range(.2f, .8f);
        transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(Random.Range(-200, 200), -100, 0);
        transform.GetComponent<RectTransform>().localScale = new Vector3(rndScale, rndScale, rndScale);
        transform.GetComponent<Image>().color = new Color32(255, 255, 255, (byte)rndOpacity);
    }

    void Update()
    {
        transform.position += new Vector3(0, rndSpeedY * Time.deltaTime, 0);
        if (transform.position.y > 450 || rndOpacity < 10)
        {
            Destroy(gameObject);
        }
        // Alpha drops 10 per second, so a start of 50 to 100 reaches the removal threshold of 10
        // after about 4 to 9 seconds.
        rndOpacity -= 10 * Time.deltaTime;

        img.color = new Color32(255, 255, 255, (byte)rndOpacity);
    }
}
