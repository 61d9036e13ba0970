/*
 * Base class that gives components a pause state: while paused, Unity's Update, LateUpdate and
 * FixedUpdate calls are not passed on to the overridable On* methods. Pause and Play act only on a
 * real state change, so repeated calls do nothing; each also pauses or resumes iTween animations
 * on the object and then calls OnPause or OnPlay.
 */
using UnityEngine;

public abstract class HKBehaviour : MonoBehaviour
{
    private bool paused;

    public bool IsPaused
    {
        get
        {
            return paused;
        }
    }

    public void Pause(PauseController controller)
    {
        if (!paused)
        {
            paused = true;
            iTween.Pause(gameObject);
            OnPause(controller);
        }
    }

    public void Play(PauseController controller)
    {
        if (paused)
        {
            paused = false;
            iTween.Resume(gameObject);
            OnPlay(controller);
        }
    }

    private void Update()
    {
        if (!paused)
            OnUpdate();
    }

    private void LateUpdate()
    {
        if (!paused)
            OnLateUpdate();
    }

    private void FixedUpdate()
    {
        if (!paused)
            OnFixedUpdate();
    }

    protected virtual void OnUpdate()
    {
    }

    protected virtual void OnLateUpdate()
    {
    }

    protected virtual void OnFixedUpdate()
    {
    }

    protected virtual void OnPause(PauseController controller)
    {
    }

    protected virtual void OnPlay(PauseController controller)
    {
    }
}
