/*
 * Sets a named Animator trigger on every configured target each time FireTrigger is called.
 */
using UnityEngine;

public class RunTriggerScript : MonoBehaviour
{
    [System.Serializable]
    public class AnimationBundle {
        public Animator m_animator;
        public string m_triggerName;
        public bool m_resetTriggerBeforeEvoke;
    }

    public AnimationBundle[] m_targets;

    public void FireTrigger()
    {
        foreach (var t in m_targets)
        {      
            // Entries with no animator or an empty trigger name are skipped.
            if (t.m_animator != null && t.m_triggerName.Length > 0)
            {
                if (t.m_resetTriggerBeforeEvoke)
                {
                    t.m_animator.ResetTrigger(t.m_triggerName);
                }
                t.m_animator.ResetTrigger(t.m_triggerName);

                t.m_animator.SetTrigger(t.m_triggerName);
            }
        }
    }
}
