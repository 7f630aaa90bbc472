/*
 * Pooled hit effect that despawns after moveTime seconds. As floating text it rises 0.3 units with
 * an easing tween; otherwise it can restart a particle system. Each enable restarts the timer.
 */
using UnityEngine;
using DG.Tweening;
using DarkTonic.CoreGameKit;

public class stgNormaHitEffect : MonoBehaviour
{
    private float timerCount;
    private int dotweenID;
    public float moveTime = 1.0f;
    public bool isHitTxt = true;
    public bool isParticle = false;

    void Start()
    {
        timerCount = 0;
    }

    void OnDisable()
    {
        if (isHitTxt)
        {
            // Resets the scale while disabled so a reused text instance starts at 0.02.
            transform.localScale = new Vector3(0.02f, 0.02f, 0.02f);
        }
    }

    private void OnEnable()
    {
        timerCount = 0;
        if (isHitTxt)
        {
            transform.DOBlendableMoveBy(new Vector3(0, 0.3f, 0), moveTime, false).SetEase(Ease.OutQuad);
        }
        else
        {
            if (isParticle)
            {
                // Stopping first makes a reused particle system replay from the start.
                if (gameObject.GetComponent<ParticleSystem>().isPlaying)
                {
                    gameObject.GetComponent<ParticleSystem>().Stop();
                }
                gameObject.GetComponent<ParticleSystem>().Play();
            }
        }
    }

    public void onFinishedDGAction()
    {
        PoolBoss.Despawn(transform);
    }

    // Update is called once per frame
    void Update()
    {
        timerCount += Time.deltaTime;
        if (timerCount > moveTime)
        {
            if (isHitTxt == true)
            {
                // Killing the rise tween before despawning keeps it from moving the object after
                // it returns to the pool.
                transform.DOKill();
            }
            PoolBoss.Despawn(transform);
        }
    }
}
