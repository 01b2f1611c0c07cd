/*
 * Drives a menu particle whose drift, rotation, size and opacity come from the inspector ranges at
 * start. Each frame it moves and fades by 25 alpha per second. It is destroyed once y passes 4 or
 * x leaves −3 to 3.
 */
using UnityEngine;
using UnityEngine.UI;

public class parMainmenuControl : MonoBehaviour
{
    public Image img;
    public Transform par;
    [Range(-180, 180)]
    public float rotRange;
    [Range(9, 16)]
    public float sizeRange;
    [Range(100, 210)]
    public float opacityRange;
    [Range(-1, 1)]
    public float rangeX;
    [Range(0, 1.5f)]
    public float rangeY;
    private float rndX;
    private float rndY;
    private float size;
    private float rot;
    private float opacity;
    public bool inGame;

    void Start()
    {
        // Horizontal drift is symmetric around zero; rangeX 0.5 gives −0.5 to 0.5 units per
        // second.
        rndX = Random.Range(-rangeX, rangeX);
        rndY = Random.Range(1,rangeY);
        rot = Random.Range(-rotRange, rotRange);
        size = Random.Range(9, sizeRange);
        opacity = Random.Range(100, opacityRange);
        transform.rotation = Quaternion.Euler(0, 0, rot);
        par.GetComponent<RectTransform>().sizeDelta = new Vector2(size, size);
        img.color = new Color32(255, 255, 255, (byte)opacity);
    }

    void Update()
    {        
        if (transform.position.y > 4 || transform.position.x < -3 || transform.position.x > 3)
        {
            Destroy(gameObject);
        }

        transform.position += new Vector3(rndX * Time.deltaTime, rndY * Time.deltaTime, 0);    
        opacity -= 25 * Time.deltaTime;
        // Holding opacity at 0 once it falls below 10 keeps the value from going negative before
        // the byte cast.
        if(opacity < 10)
        {
            opacity = 0;
        }
        img.color = new Color32(255, 255, 255, (byte)opacity);
    }
}
