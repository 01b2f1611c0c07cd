/*
 * Drives a pooled regular note. NodeStart must run first to load speed and timing from
 * GameSetting, set the sorting order and choose a trail or ghost effect. While the state is
 * Playing, Update falls at constant speed near the top, then accelerates below 4.25 while testing
 * the block bar. A hit reports to PianoController and deactivates the note, while a note that
 * reaches GameEnd switches the game to End. In End, notes between FreeFallHeight and GameEnd-3
 * keep accelerating downward.
 */
using UnityEngine;

public class NodeController : MonoBehaviour
{
    public bool duration;
    public int nodeID;
    public int nodeOrder;
    public int nodeChange;
    private Vector3 v3Pos;
    public Sprite[] NodeSprites;
    private SpriteRenderer spriteRenderer;
    private float velo;
    private float veloAfter;
    private float time;
    private float stretch;
    public TrailRenderer _TrailRenderer;
    public GhostSprites _GhostSprites;
    public TimeBody _TimeBody;

    private bool ShowGhost;
    private bool ShowTrail;

    public void NodeStart()
    {
        // Notes whose order is above nodeChange use ghost sprites and the rest use a trail. With
        // nodeChange 50, order 51 gets ghosts and order 50 gets a trail.
        if (nodeOrder > nodeChange)
        {
            ShowTrail = false;
            ShowGhost = true;
        }
        else
        {
            ShowTrail = true;
            ShowGhost = false;
        }
        velo = GameSetting.velo;
        time = GameSetting.time;
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Sorting order follows note order, so later notes draw over earlier ones where they
        // overlap.
        spriteRenderer.sortingOrder = nodeOrder;
        v3Pos = transform.position;
        stretch = GameSetting.GameHeight - GameSetting.HeightTool - 4.25f;
        veloAfter = stretch / time;
    }

    // Update is called once per frame
    private void Update()
    {
        if (Singleton<PianoController>.Instance._gameState == GameState.End)
        {
            if (transform.position.y < GameSetting.FreeFallHeight)
            {
                if (transform.position.y > GameSetting.GameEnd - 3)
                {
                    velo += veloAfter;

                    transform.position -= new Vector3(0, velo, 0) * 0.95f * Time.deltaTime;
                }
            }
            return;
        }
        if (Singleton<PianoController>.Instance._gameState == GameState.Playing)
        {
            if (transform.position.y <= GameSetting.GameHeight)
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
                    if (ShowGhost)
                    {
                        if (!_GhostSprites.enabled)
                        {
                            _GhostSprites.enabled = true;
                            _GhostSprites.GhostSpriteStart();
                        }
                    }
                    else if (ShowTrail)
                    {
                        if (!_TrailRenderer.enabled)
                        {
                            _TrailRenderer.enabled = true;
                        }
                    }
                    // velo grows by veloAfter every frame rather than per second, so how fast the
                    // fall speeds up depends on the frame count.
                    velo += veloAfter;

                    transform.position -= new Vector3(0, velo, 0) * 0.95f * Time.deltaTime;
                    CheckTriggerBlockBar(Singleton<BlockBarMovement>.Instance.BlockBarPos);
                    return;
                }
            }
            // A note that reaches GameEnd without being caught ends the game.
            if (transform.position.y <= GameSetting.GameEnd)
            {
                Singleton<PianoController>.Instance._gameState = GameState.End;
            }
        }
    }

    private void CheckTriggerBlockBar(Vector3 trns)
    {
        // Within ±1.1 on x and at or below -2.7, OnCounter fires before the perfect or normal
        // check below, so each caught note reports OnCounter plus one score call.
        if (transform.position.x >= trns.x - 1.1f)
        {
            if (transform.position.x <= trns.x + 1.1f)
            {
                if (transform.position.y <= -2.7f)
                {
                    Singleton<PianoController>.Instance.OnCounter();
                    _TrailRenderer.enabled = false;
                }
            }
        }

        // The ±0.3 perfect window is tested before the ±1.1 normal one and returns early, so a
        // centred catch does not also score normally.
        if (transform.position.x >= trns.x - 0.3f)
        {
            if (transform.position.x <= trns.x + 0.3f)
            {
                if (transform.position.y <= -2.7f)
                {
                    Singleton<PianoController>.Instance.OnPerfectChange(NodeType.Normal, transform.position, nodeOrder);
                    NodePooled();
                    return;
                }
            }
        }

        if (transform.position.x >= trns.x - 1.1f)
        {
            if (transform.position.x <= trns.x + 1.1f)
            {
                if (transform.position.y <= -2.7f)
                {
                    Singleton<PianoController>.Instance.OnScoreChange(NodeType.Normal, transform.position);
                    NodePooled();
                }
            }
        }
    }

    /// <summary>
    /// Clears velo and both effects before deactivating, so the note stops being updated.
    /// </summary>
    private void NodePooled()
    {
        velo = 0;
        _TrailRenderer.enabled = false;
        _GhostSprites.enabled = false;
        this.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
    }
}
