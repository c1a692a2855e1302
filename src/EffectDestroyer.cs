/*
 * Destroys a spawned effect object once its animation should have finished; Enemy.Die uses it on
 * its death effect. Initialize starts the wait once and ignores repeat calls.
 */
using UnityEngine;
using System.Collections;

public class EffectDestroyer : MonoBehaviour
{
    private bool initialized = false;

    public void Initialize()
    {
        if (initialized)
            return;

        initialized = true;
        StartCoroutine(DestroyAfterAnimation());
    }

    IEnumerator DestroyAfterAnimation()
    {
        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            // Waiting one frame lets the Animator enter its state before its length is read from
            // layer 0.
            yield return null;
            
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            
            yield return new WaitForSeconds(stateInfo.length);
        }
        else
        {
            Animation animation = GetComponent<Animation>();
            if (animation != null && animation.clip != null)
            {
                if (!animation.isPlaying)
                {
                    animation.Play();
                }
                yield return new WaitForSeconds(animation.clip.length);
            }
            else
            {
                // Without an Animator or a clip-bearing Animation, the object lives a fixed 2
                // seconds.
                yield return new WaitForSeconds(2f);
            }
        }

        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }
}
