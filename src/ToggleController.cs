/*
 * Component whose Start and Update hooks are empty, holding no state.
 */
using UnityEngine;

public class ToggleController : MonoBehaviour
{
    void Start()
    {

    }


    void Update()
    {

    }
}
