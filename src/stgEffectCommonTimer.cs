/*
 * Pooled effect that despawns itself to PoolBoss once moveTime seconds have passed since it was
 * last enabled, checked every frame, so each reuse gets a full lifetime.
 */
using UnityEngine;
using DG.Tweening;
using DarkTonic.CoreGameKit;

public class stgEffectCommonTimer : MonoBehaviour
{
    private float timerCount;
    public float moveTime = 0.5f;

    void OnDisable()
    {
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        timerCount = 0;
    }

    // Update is called once per frame
    void Update()
    {
        timerCount += Time.deltaTime;

        if (timerCount >= moveTime)
        {
            despawnSelf();
        }
    }

    public void despawnSelf()
    {
        PoolBoss.Despawn(transform);
    }
}
