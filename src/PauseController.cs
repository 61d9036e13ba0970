/*
 * Freezes and restores a scene. Pause snapshots the particle emitters, particle systems, audio
 * sources, animations and animators that are active right now, stops them, zeroes animation speeds
 * and pauses each HKBehaviour found; UnPause restores just that snapshot. The ingame menu value in
 * PersistentData gates both calls, so Pause works only from Game and UnPause only from Pause, and
 * each call switches that value.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public sealed class PauseController : MonoBehaviour
{
    private bool paused;
    private bool buttonPressedlastFrame;

    private IEnumerable<ParticleEmitter> emitters;
    private IEnumerable<ParticleSystem> particles;
    private IEnumerable<Animation> animations;
    private IEnumerable<Animator> animators;
    private IEnumerable<AudioSource> audioSources;
    private Dictionary<AnimationState, float> animationSpeeds;

    private void Start()
    {
        // Brings a scene that starts in the Pause menu state back to Game.
        CloseMenu();
    }

    public void UnPause()
    {
        if (PersistentData.Sing.IngameMenu != IngameMenus.Pause)
            return;

        paused = false;
        PlayStandardBehaviours();
        CloseMenu();
    }

    public void Pause()
    {
        if (PersistentData.Sing.IngameMenu != IngameMenus.Game)
            return;

        paused = true;
        PauseStandardBehaviours();
        OpenMenu();
    }

    public void PauseStandardBehaviours()
    {
        // Only components active at this moment are recorded, and ToList fixes the snapshot; a
        // lazy query would run again after they are disabled and find nothing to restore.
        emitters = this.FindMany<ParticleEmitter>().Where(p => p.enabled).ToList();
        particles = this.FindMany<ParticleSystem>().Where(p => p.isPlaying).ToList();
        audioSources = this.FindMany<AudioSource>().Where(a => a.isPlaying).ToList();
        animations = this.FindMany<Animation>().Where(a => a.isPlaying).ToList();
        animators = this.FindMany<Animator>().Where(a => a.enabled).ToList();
        emitters.ForEach(e => e.enabled = false);
        particles.ForEach(p => p.Pause(true));
        audioSources.ForEach(a => a.Pause());
        animators.ForEach(a => a.enabled = false);
        animationSpeeds = new Dictionary<AnimationState, float>();

        // Original speeds are kept per AnimationState so resuming can restore each one; zero speed
        // freezes playback without stopping it.
        foreach (var anim in animations)
            foreach (AnimationState state in anim)
            {
                animationSpeeds.Add(state, state.speed);
                state.speed = 0f;
            }
        this.FindMany<HKBehaviour>().ForEach(b => b.Pause(this));
    }

    public void PlayStandardBehaviours()
    {
        // Must follow PauseStandardBehaviours, which fills these fields. The Where(a => a) filters
        // use Unity's object test to skip components destroyed while paused.
        foreach (var anim in animations.Where(a => a))
            foreach (AnimationState state in anim)
            {
                state.speed = animationSpeeds[state];
            }

        emitters.Where(e => e).ForEach(e => e.enabled = true);
        particles.Where(p => p).ForEach(p => p.Play(true));
        audioSources.Where(a => a).ForEach(a => a.Play());
        animators.Where(a => a).ForEach(a => a.enabled = true);
        // HKBehaviours resume last, after the engine components they may depend on are running
        // again.
        this.FindMany<HKBehaviour>().ForEach(b => b.Play(this));
    }

    private void CloseMenu()
    {
        if (PersistentData.Sing.IngameMenu == IngameMenus.Pause)
            PersistentData.Sing.IngameMenu = IngameMenus.Game;
    }

    private void OpenMenu()
    {
        if (PersistentData.Sing.IngameMenu == IngameMenus.Game)
            PersistentData.Sing.IngameMenu = IngameMenus.Pause;
    }
}
