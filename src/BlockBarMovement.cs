/*
 * Drags BlockBar left and right with the pointer along y −2.75. A press stores the offset from the
 * pointer to the bar. Holding moves the bar to the pointer plus that offset, pushes it further
 * from x 2.8 and clamps it. Release clears count and takes the offset again. blockBarPos copies
 * the result each frame for BlockBarPos.
 */
using UnityEngine;

public class BlockBarMovement : Singleton<BlockBarMovement> {
        
    public GameObject BlockBar;

    Vector3 screenPoint;
    Vector3 offset;

    private Vector3 blockBarPos;
    public Vector3 BlockBarPos {
        get { return blockBarPos; }
        set { blockBarPos = value; }
    }

    private int count;
    private float direction;
    private Vector3 curPosition;
    private Vector3 tarPosition;

    /// <summary>
    /// Fraction by which the bar's distance from x 2.8 is enlarged; at 0 the bar follows the
    /// pointer exactly.
    /// </summary>
    [SerializeField, Range(0f,1f)]
    private float acceleration = 0.3f;

    /// default values
    void Start(){
        blockBarPos = BlockBar.transform.position;
        Input.multiTouchEnabled = false;
    }

    void OnDisable(){
        // Returns the stored position to 2.8, -2.75 so the next run starts there, and the next
        // press takes a fresh grab offset.
        blockBarPos = new Vector3(2.8f, -2.75f, 0);
        offset = new Vector3(0, 0, 0);
        count = 0;
    }

    /// updating block position
    void Update () {
        
        if (count.Equals(0))
        {
            // OnMouseDown
            if (Input.GetMouseButtonDown(0))
            {
                offset = BlockBar.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
            }
        }

        // OnMouseDrag
        if (Input.GetMouseButton(0))
        {
            count = 1;

            Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
            curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + offset;

            if (BlockBar.transform.position.x >= 2.8f){
            // Either branch gives x + (x − 2.8) × acceleration; with 0.3, a pointer at 3.8 gives
            // 4.1 and a pointer at 1.8 gives 1.5.
            tarPosition = new Vector3(curPosition.x + (curPosition.x-2.8f)*acceleration, -2.75f, 0f);
            }
            else{
            tarPosition = new Vector3(curPosition.x - (2.8f-curPosition.x) * acceleration, -2.75f, 0f);
            }

            // The clamp keeps the bar within 0.7 to 4.7 even when the enlarged distance
            // overshoots.
            BlockBar.transform.position = new Vector3(Mathf.Clamp(tarPosition.x,0.7f,4.7f), -2.75f, 0f);
           
          }
          
        // OnMouseUp
        if (Input.GetMouseButtonUp(0))
        {
        count = 0;
        offset = BlockBar.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
        }

        // Copied at the end of every update, including frames with no input.
        blockBarPos = BlockBar.transform.position;
    }   
}
