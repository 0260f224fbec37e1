/*
 * Plays a pooled animated effect, keeps its animation speed tied to the game's pause, single-step
 * and speed multiplier, and after the animation finishes, waits for the frame's end, hides itself
 * and returns to the pool.
 */
using UnityEngine;
using System.Collections;

public class EffectManager : MonoBehaviour
{
    Animator animator;
    /// <summary>
    /// Must be assigned before the animation ends, because Delay hands this effect back through it.
    /// </summary>
    [System.NonSerialized]
    public EffectPool pool;

    // Use this for initialization
    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // While paused, the animation freezes unless a single step is requested.
        if (GameSpace.instance.paused && !GameSpace.instance.step)
        {
            animator.speed = 0;
        }
        else
        {
            animator.speed = GameSpace.instance.SPEED_MULTIPLE;
        }
    }

    public void Play ()
    {
        gameObject.SetActive (true);
        animator.Play ("Animation");
    }

    public void Finished ()
    {
        OnAnimationEnd ();
    }

    public void OnAnimationEnd ()
    {
        StartCoroutine ("Delay");
    }

    IEnumerator Delay()
    {
        yield return new WaitForEndOfFrame();
        gameObject.SetActive (false);
        pool.PoolEffect(this);
    }
}
