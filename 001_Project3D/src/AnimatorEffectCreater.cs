/*
 * When an animator state starts, spawns a particle effect under a named transform of the animated
 * object, gives every transform of the copy the animator's layer, and makes the copy destroy
 * itself when it stops. The transform is looked up once and cached; until a match is found, each
 * state entry searches again and spawns nothing.
 */
using UnityEngine;

public class AnimatorEffectCreater : StateMachineBehaviour
{
    [SerializeField]
    private ParticleSystem effect = null;

    [SerializeField]
    private string transformName;

    private Transform targetTransform = null;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (targetTransform == null)
        {
            var transforms = animator.GetComponentsInChildren<Transform>();
            foreach (var trans in transforms)
            {
                // The first active transform with a matching name wins, and the search can match
                // the animator's own transform.
                if (trans.name == transformName)
                {
                    targetTransform = trans;
                    break;
                }
            }
        }
        if (targetTransform != null)
        {
            ParticleSystem newEffect = Instantiate(effect, targetTransform);

            var transforms = newEffect.GetComponentsInChildren<Transform>();

            foreach (var trans in transforms)
            {
                trans.gameObject.layer = animator.gameObject.layer;
            }

            var ps = newEffect.GetComponent<ParticleSystem>();
            var main = ps.main;
            main.stopAction = ParticleSystemStopAction.Destroy;
        }
    }
}
