/*
 * Moves a big note down the screen and scores it when it reaches the block bar. Update works in
 * height phases: a constant-speed fall near the top, then an accelerating fall below 4.25 with a
 * hit test against the bar each frame, then a hidden state near GameEnd. A hit reports to
 * PianoController, parks the note and spawns GameSetting.NodeMini copies of the mini prefab.
 * Nothing moves while the game state is End.
 */
using UnityEngine;

public class NodeBigController : MonoBehaviour
{
    public GameObject mini;
    private bool genmini;
    private Vector3 v3Pos;
    private float veloAfter;
    private float stretch;
    private float velo = 1f;
    private float time = 1f;

    // Start is called before the first frame update
    private void Start()
    {
        genmini = false;
        v3Pos = transform.position;
        // veloAfter is stretch divided by time. For example, GameHeight 10 and HeightTool 1 give a
        // stretch of 4.75, so each accelerating frame adds 4.75 to velo.
        stretch = GameSetting.GameHeight - GameSetting.HeightTool - 4.25f;
        veloAfter = stretch / time;
    }

    // Update is called once per frame
    private void Update()
    {
        if (Singleton<PianoController>.Instance._gameState.Equals(GameState.End))
        {
            return;
        }

        // The constant fall can start up to 2 units above GameHeight.
        if (transform.position.y <= GameSetting.GameHeight + 2f)
        {
            if (transform.position.y >= GameSetting.FreeFallHeight)
            {
                transform.position -= new Vector3(0, velo, 0) * Time.deltaTime;
                return;
            }
        }

        if (transform.position.y > GameSetting.GameEnd + 0.2f)
        {
            if (transform.position.y < 4.25f)
            {
                velo += veloAfter;
                transform.position -= new Vector3(0, velo, 0) * 0.95f * Time.deltaTime;
                CheckTriggerBlockBar(Singleton<BlockBarMovement>.Instance.BlockBarPos);
                return;
            }
        }

        if (transform.position.y <= GameSetting.GameEnd + 0.2f)
        {
            // Zero x and z scale hide the note once it is within 0.2 of GameEnd.
            transform.localScale = new Vector3(0, -10, 0);
        }
    }

    private void CheckTriggerBlockBar(Vector3 trns)
    {
        // The perfect window is ±0.3 on x around the bar and is tested first; the wider ±1.25
        // window below only scores normally. Both require y at or below -2.7.
        if (transform.position.x >= trns.x - 0.3f)
        {
            if (transform.position.x <= trns.x + 0.3f)
            {
                if (transform.position.y <= -2.7f)
                {
                    Singleton<PianoController>.Instance.OnPerfectChange(NodeType.Big, transform.position, 1);
                    velo = 0;
                    transform.localScale = new Vector3(0, 0, 0);
                    transform.position = new Vector3(2.8f, -GameSetting.NodeMini, 0);
                    GeneradeNodeMini(transform.position);
                    return;
                }
            }
        }

        if (transform.position.x >= trns.x - 1.25f)
        {
            if (transform.position.x <= trns.x + 1.25f)
            {
                if (transform.position.y <= -2.7f)
                {
                    Singleton<PianoController>.Instance.OnScoreChange(NodeType.Big, transform.position);
                    velo = 0;
                    transform.localScale = new Vector3(0, 0, 0);
                    transform.position = new Vector3(2.8f, -GameSetting.NodeMini, 0);

                    GeneradeNodeMini(transform.position);
                }
            }
        }
    }

    /// <summary>
    /// Each copy is created at the parked position with y raised by NodeMini. After a hit that is
    /// (2.8, 0, 0), and the copies are named 0 to NodeMini-1.
    /// </summary>
    private void GeneradeNodeMini(Vector3 v)
    {
        genmini = true;
        for (int i = 0; i < GameSetting.NodeMini; i++)
        {
            Vector3 v3 = transform.position;
            v3.y += GameSetting.NodeMini;

            v3Pos.x = v.x;
            GameObject obj = Instantiate(mini, v3, Quaternion.identity);
            obj.transform.name = i.ToString();
        }
    }
}
