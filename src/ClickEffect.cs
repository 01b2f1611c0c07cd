using UnityEngine;

/// <summary>
/// Spawns the click effect where the screen is touched while the menu is shown.
/// </summary>
public class ClickEffect : MonoBehaviour
{
    public GameObject effect;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            position.z = 0;
            Instantiate(effect, position, Quaternion.identity);
        }
    }
}
