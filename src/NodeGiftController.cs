/*
 * Moves a gift note toward the block bar and removes it when caught or missed. Start derives the
 * per-frame acceleration from a time of 0.7. Update falls at constant speed near the top, then
 * accelerates with a reduced step while testing the bar. A catch reports a perfect or normal score
 * and destroys the object; reaching GameEnd destroys it without ending the game.
 */
using UnityEngine;

public class NodeGiftController : MonoBehaviour
{
    private Vector3 v3Pos;
    private float veloAfter;
    private float stretch;
    private float velo = 1;
    private float time = 0.7f;
    // Start is called before the first frame update
    private void Start()
    {
        v3Pos = transform.position;
        stretch = GameSetting.GameHeight - GameSetting.HeightTool - 4.25f;
        // A time of 0.7 gives a larger step than a time of 1: a stretch of 4.75 yields about 6.79
        // per frame.
        veloAfter = stretch / (time);
    }

    // Update is called once per frame
    private void Update()
    {
        if (Singleton<PianoController>.Instance._gameState == GameState.End)
        {
            // After the game ends, gifts below FreeFallHeight keep accelerating with no lower
            // limit.
            if (transform.position.y < GameSetting.FreeFallHeight)
            {
                velo += veloAfter;

                transform.position -= new Vector3(0, velo, 0) * 0.95f * Time.deltaTime;
            }
            return;
        }
        if (Singleton<PianoController>.Instance._gameState == GameState.Playing)
        {
            if (transform.position.y <= GameSetting.GameHeight + 1f)
            {
                if (transform.position.y >= GameSetting.FreeFallHeight)
                {
                    transform.position -= new Vector3(0, velo, 0) * Time.deltaTime;
                    return;
                }
            }
            if (transform.position.y > GameSetting.GameEnd)
            {
                if (transform.position.y < 4.25f)
                {
                    velo += veloAfter;

                    // Only 0.2 × 0.95 = 0.19 of velo is applied, so the gift descends more slowly
                    // than other notes for the same velo.
                    transform.position -= new Vector3(0, velo, 0) * 0.2f * 0.95f * Time.deltaTime;//change velo slow
                    CheckTriggerBlockBar(Singleton<BlockBarMovement>.Instance.BlockBarPos);
                    return;
                }
            }
            if (transform.position.y <= GameSetting.GameEnd)
            {
                Destroy(this.gameObject);
            }
        }
    }

    private void CheckTriggerBlockBar(Vector3 trns)
    {
        // Gift windows are wider and higher than those for regular notes: ±0.4 for perfect and
        // ±1.15 for normal on x, both at y of -2.4 or below.
        if (transform.position.x >= trns.x - 0.4f)
        {
            if (transform.position.x <= trns.x + 0.4f)
            {
                if (transform.position.y <= -2.4f)
                {
                    Singleton<PianoController>.Instance.OnPerfectChange(NodeType.Gift, transform.position, 1);
                    velo = 0;
                    Destroy(this.gameObject);
                    return;
                }
            }
        }

        if (transform.position.x >= trns.x - 1.15f)
        {
            if (transform.position.x <= trns.x + 1.15f)
            {
                if (transform.position.y <= -2.4f)
                {
                    Singleton<PianoController>.Instance.OnScoreChange(NodeType.Gift, transform.position);
                    velo = 0;
                    Destroy(this.gameObject);
                }
            }
        }
    }
}
