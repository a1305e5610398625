/*
 * Moves the helper each frame from the input axes within fixed bounds. It plays a footstep clip
 * while moving and picks a sprite from a mood derived from GameManager.Score. Entering any trigger
 * plays the pickup clip, which the footstep logic does not interrupt or replace while it is still
 * playing.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    [SerializeField] private Sprite spriteHelperNormal;
    [SerializeField] private Sprite spriteHelperNormalRun;
    [SerializeField] private Sprite spriteHelperStressed;
    [SerializeField] private Sprite spriteHelperStressedRun;
    [SerializeField] private Sprite spriteHelperTerror;
    [SerializeField] private AudioClip clipHelperSteps;
    [SerializeField] private AudioClip clipToolPicked;
    private float speed = 10.0f;
    private float horizontalInput;
    private float verticalInput;

    private SpriteRenderer GetSpriter => GetComponent<SpriteRenderer>();
    private GameManager gameManagerScript;

    // Start is called before the first frame update
    void Start()
    {
        GetSpriter.sprite = spriteHelperNormal;
        gameManagerScript = GameObject.Find("GameManager").GetComponent<GameManager>();
    }


    private enum MoveState
    {
        running,
        standing
    }

    // Update is called once per frame
    void Update()
    {
        horizontalInput = Input.GetAxis("Horizontal");
        verticalInput = Input.GetAxis("Vertical");

        // Only input pushing further outward is zeroed, so the player can overshoot x -14..12 or y
        // -5..6 by one frame's step and can always walk back.
        if ((transform.position.x < -14f && horizontalInput < 0) || (transform.position.x > 12f && horizontalInput > 0))
        {
            horizontalInput = 0;
        }

        if ((transform.position.y > 6f && verticalInput > 0) || (transform.position.y < -5f && verticalInput < 0))
        {
            verticalInput = 0;
        }

        // The state is tested after clamping; because GetAxis is smoothed, small residual values
        // after release still count as running.
        MoveState m = ((Mathf.Abs(horizontalInput) > 0) || (Mathf.Abs(verticalInput) > 0)) ? MoveState.running : MoveState.standing;
        // At 10 units per second per axis, diagonal movement reaches about 14.1 units per second.
        transform.position += new Vector3(horizontalInput, verticalInput, 0) * speed * Time.deltaTime;
        PlaySound(m);
        RenderSprite(m);
    }

    private enum Mood
    {
        normal = 0,
        stress = 1,
        terror = 2
    }

    AudioSource PlayerAudioSource => gameObject.GetComponent<AudioSource>();

    void PlaySound(MoveState m)
    {
        // A pickup clip that is still playing is left alone, even while the player runs or stands.
        if (PlayerAudioSource.isPlaying && PlayerAudioSource.clip == clipToolPicked)
        {
            return;
        }

        // Footsteps start only when nothing is playing, so the clip is not restarted every frame.
        if (m == MoveState.running && !PlayerAudioSource.isPlaying)
        {
            PlayerAudioSource.clip = clipHelperSteps;
            PlayerAudioSource.Play();
        }
        else if (m == MoveState.standing)
        {
            PlayerAudioSource.Stop();
        }
    }

    /// <summary>
    /// Example thresholds: Score 29 gives terror, 30 to 49 gives stress, and 50 or more gives
    /// normal.
    /// </summary>
    Mood GetHelperMood()
    {
        int score = gameManagerScript.Score;
        if (score < 30)
        {
            return Mood.terror;
        }

        if (score < 50)
        {
            return Mood.stress;
        }

        return Mood.normal;
    }

    void RenderSprite(MoveState m)
    {
        // sprite flip
        Mood renderMood = GetHelperMood();
        // Terror uses one sprite for both states. Its facing follows only horizontal input, so
        // zero input turns the sprite back to the right.
        if (renderMood == Mood.terror)
        {
            if (horizontalInput < 0)
            {
                transform.localRotation = Quaternion.Euler(0, 180, 0);
            }
            else
            {
                transform.localRotation = Quaternion.Euler(0, 0, 0);
            }

            GetSpriter.sprite = spriteHelperTerror;
            return;
        }

        switch (m)
        {
            case MoveState.running:
            {
                // Negative horizontal input mirrors the sprite by a 180° turn about Y. Purely
                // vertical running faces right.
                if (horizontalInput < 0)
                {
                    transform.localRotation = Quaternion.Euler(0, 180, 0);
                }
                else
                {
                    transform.localRotation = Quaternion.Euler(0, 0, 0);
                }

                if (renderMood == Mood.stress)
                {
                    GetSpriter.sprite = spriteHelperStressedRun;
                }
                else if (renderMood == Mood.normal)
                {
                    GetSpriter.sprite = spriteHelperNormalRun;
                }

                break;
            }
            // Standing leaves the rotation untouched, so the last facing is kept.
            case MoveState.standing:
            {
                if (renderMood == Mood.stress)
                {
                    GetSpriter.sprite = spriteHelperStressed;
                }
                else if (renderMood == Mood.normal)
                {
                    GetSpriter.sprite = spriteHelperNormal;
                }

                break;
            }

            default:
                GetSpriter.sprite = spriteHelperNormal;
                break;
        }
    }

    /// <summary>
    /// Fires for any trigger, not only tools, and restarts the pickup clip from the beginning.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        PlayerAudioSource.Stop();
        PlayerAudioSource.clip = clipToolPicked;
        PlayerAudioSource.Play();
    }
}
