/*
 * Spawns a square under parent each time timer passes limit, but only while the game scene is
 * active. CreateStart spawns a star on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParGamePlay : Singleton<ParGamePlay>
{
    public Transform parent;
    public GameObject square;
    public GameObject star;
    private float timer;
    private float limit = 4;
    void Update()
    {
        
        if (!GameController.Instance.sceneUI.Equals(SceneUI.Game)) return;
       
        timer += Time.deltaTime;
        if(timer > limit)
        {
            Instantiate(square, parent);
            // Each later gap is random between 3 and 6 seconds; the first gap is 4.
            limit = Random.Range(3f, 6f);
            timer = 0;
        }
        
    }

    public void CreateStart()
    {
        Instantiate(star, parent);
    }
}
