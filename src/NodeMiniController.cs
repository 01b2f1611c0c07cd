/*
 * Moves a small falling note. It starts just above the block bar and is launched with a random
 * sideways speed and an upward speed taken from GameSetting.VeloYMini. Each launch lowers that
 * shared value by 60, so later notes rise less. Update applies a downward pull every frame, keeps
 * x between 0.2 and 4.8, and once the note is at or below GameEnd it is scored and destroyed.
 * Hitting a "Zone" trigger above FreeFallHeight turns the note back.
 */
using UnityEngine;

public class NodeMiniController : MonoBehaviour {
    private Rigidbody2D rb;
    public bool fall;

    // velocity init
    private float rndX;
    private float rndY;
    private Vector2 v2Pos;

    void Start() {
        rb = GetComponent<Rigidbody2D>();
        Move();
    }

    // Push The Block With A Force
    void Move() {
        Vector3 BlockBarPos = Singleton<BlockBarMovement>.Instance.BlockBarPos;
        BlockBarPos.y += 0.1f;
        transform.position = BlockBarPos;
        float rnd = Random.Range(0f, 1f);
        rndX = 0;
        if (rnd >= 0.5) {
            // Picks a sideways speed from 0 to 75, with a random sign chosen by the coin flip
            // above.
            rndX = Mathf.Floor(Random.Range(0, 1f) * 75);
        }
        else {
            rndX = -1 * Mathf.Floor(Random.Range(0, 1f) * 75);
        }

        rndY = GameSetting.VeloYMini;
        GameSetting.VeloYMini -= 60;
        // Both parts are scaled by 0.7 and the frame time; with rndX 40, rndY 300 and deltaTime
        // 0.016, the velocity is (0.448, 3.36).
        rb.velocity = new Vector2(rndX, rndY) * 0.7f * Time.deltaTime;
    }
    void Update() {
        rb.velocity -= new Vector2(0, 5) * 0.7f * Time.deltaTime;
        CheckTriggerBlockBar(Singleton<BlockBarMovement>.Instance.BlockBarPos);

        //clamp
        transform.position = new Vector3(Mathf.Clamp(transform.position.x, 0.2f, 4.8f), transform.position.y,
            transform.position.z);

        if (transform.position.y <= GameSetting.GameEnd) {
            Destroy(gameObject);
        }
    }
    void CheckTriggerBlockBar(Vector3 trns) {
        // Within 0.3 of the bar's x counts as a perfect hit, within 1 as a normal score; a note
        // further away is destroyed at GameEnd without a score.
        if (transform.position.x >= trns.x - 0.3f && transform.position.x <= trns.x + 0.3f &&
            transform.position.y <= GameSetting.GameEnd) {
            Singleton<PianoController>.Instance.OnPerfectChange(NodeType.Mini, transform.position, 1);
            Singleton<AudioController>.Instance.PlayNoteSound();
            Destroy(gameObject);
        }
        else if (transform.position.x >= trns.x - 1f && transform.position.x <= trns.x + 1f &&
                 transform.position.y <= GameSetting.GameEnd) {
            Singleton<PianoController>.Instance.OnScoreChange(NodeType.Mini, transform.position);
            Singleton<AudioController>.Instance.PlayNoteSound();
            Destroy(gameObject);
        }
    }
    void OnTriggerEnter2D(Collider2D collision) {
        if (transform.position.y < GameSetting.FreeFallHeight) return;
        if (collision.tag == "Zone") {
            fall = true;
            v2Pos = rb.velocity;
            // Reverses both parts and adds 1 to the upward speed: (2, -3) becomes (-2, 4).
            v2Pos.y--;
            rb.velocity = -v2Pos;
        }
    }
}
