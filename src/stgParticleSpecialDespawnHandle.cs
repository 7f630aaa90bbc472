using UnityEngine;
using DG.Tweening;
using DarkTonic.CoreGameKit;

/// <summary>
/// Restarts its particles on each enable and stops them on disable. It never despawns itself, so
/// another component must return it to the pool.
/// </summary>
public class stgParticleSpecialDespawnHandle : MonoBehaviour
{
    private float timerCount;
    public float moveTime = 1.0f;

    // Start is called before the first frame update
    void Start()
    {
        timerCount = 0;
    }

    private void OnEnable()
    {
            timerCount = 0;
        //play Partciles
        if (this.gameObject.GetComponent<ParticleSystem>().isPlaying)
        {
            gameObject.GetComponent<ParticleSystem>().Stop();
        }

        gameObject.GetComponent<ParticleSystem>().Play();
    }


    // Stop Partciles on OnDisabled
    void OnDisable()
    {
        timerCount = 0;
        if (gameObject.GetComponent<ParticleSystem>().isPlaying)
        {
            gameObject.GetComponent<ParticleSystem>().Stop();
        }

       
    }

    // Update is called once per frame
    void Update()
    {
    }
    
}
