/*
 * Pooled effect that goes back to the PoolBoss pool only when something calls despawnSelf; its
 * timer restarts on each enable but triggers nothing.
 */
using UnityEngine;
using DG.Tweening;
using DarkTonic.CoreGameKit;

public class stgEffectCommon : MonoBehaviour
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
    }

    public void despawnSelf()
    {
        PoolBoss.Despawn(transform);
    }
}
