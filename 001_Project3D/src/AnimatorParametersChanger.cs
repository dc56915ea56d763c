/*
 * On entering an animator state, writes a list of parameter values into every Animator on the
 * object and its children, including the one running the state. Each entry's single float value is
 * read according to the entry's type.
 */
using System;
using UnityEngine;

public class AnimatorParametersChanger : StateMachineBehaviour
{
    [Serializable]
    private struct ChangeData
    {
        public string ParameterName;
        public AnimatorControllerParameterType type;
        public float value;
    }

    [SerializeField]
    private ChangeData[] data = new ChangeData[1];

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var animators = animator.gameObject.GetComponentsInChildren<Animator>();

        // Animators run in the outer loop, so each animator gets the whole list, in order, before
        // the next animator starts.
        for (int i = 0; i < animators.Length; i++)
        {
            for (int j = 0; j < data.Length; j++)
            {
                switch (data[j].type)
                {
                    case AnimatorControllerParameterType.Bool:
                        // Any nonzero value sets true and 0 sets false.
                        animators[i].SetBool(data[j].ParameterName, data[j].value != 0.0f);
                        break;
                    case AnimatorControllerParameterType.Float:
                        animators[i].SetFloat(data[j].ParameterName, data[j].value);
                        break;
                    case AnimatorControllerParameterType.Int:
                        // The cast truncates toward zero: 2.7 gives 2 and -1.5 gives -1.
                        animators[i].SetInteger(data[j].ParameterName, (int)data[j].value);
                        break;
                    case AnimatorControllerParameterType.Trigger:
                        // Triggers ignore the value.
                        animators[i].SetTrigger(data[j].ParameterName);
                        break;
                }
            }
        }
    }
}
