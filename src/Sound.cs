/*
 * Singleton audio manager with one looping background-music source and a pool of five one-shot
 * effect sources, all added to its own GameObject in Awake. Background music loads asynchronously
 * from Resources/Music and crossfades when a track is already playing. Effects load synchronously
 * from Resources/Sound and are cached by name. Each play takes an idle source from the pool.
 * Volume set through EffectVolume goes to every pooled source.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class Sound : Singleton<Sound>
{
    private AudioSource m_bgMusic;
    private AudioSource[] m_effectSounds;
    private int sfxPoolSize = 5;

    [SerializeField, Range(0, 1), Header("音效大小")]
    private float soundVolume = 0.5f;

    [SerializeField, Header("音乐大小"), Range(0, 1)]
    private float musicVolume = 1;

    [Header("背景长音效的减弱系数"), Range(0, 1), SerializeField]
    private float bgSoundTune = 0.7f;

    private Dictionary<string, AudioClip> loadedSFX = new Dictionary<string, AudioClip>();

    private Coroutine changemusicCoroutine;
    private Coroutine changeBGSoundCoroutine;

    protected override void Awake()
    {
        base.Awake();
        m_bgMusic = this.gameObject.AddComponent<AudioSource>();
        m_bgMusic.playOnAwake = false;
        m_bgMusic.loop = true;
        m_effectSounds = new AudioSource[sfxPoolSize];
        for (int i = 0; i < sfxPoolSize; i++)
        {
            m_effectSounds[i] = this.gameObject.AddComponent<AudioSource>();
            m_effectSounds[i].playOnAwake = false;
            m_effectSounds[i].loop = false;
            m_effectSounds[i].volume = soundVolume;
        }
    }

    #region 背景音乐
    /// <summary>
    /// 背景音乐
    /// </summary>
    public AudioSource BgMusic
    {
        get
        {
            return m_bgMusic;
        }
    }

    /// <summary>
    /// 背景音乐声音大小
    /// </summary>
    public float BgVolume
    {
        get
        {
            return m_bgMusic.volume;
        }
        set
        {
            m_bgMusic.volume = value;
        }
    }

    #endregion

    #region 音效管理
    /// <summary>
    /// 音效大小
    /// </summary>
    public float EffectVolume
    {
        get
        {
            return soundVolume;
        }
        set
        {
            soundVolume = value;
            for (int i = 0; i < sfxPoolSize; i++)
            {
                m_effectSounds[i].volume = soundVolume;
            }
        }
    }

    /// <summary>
    /// 切换背景音乐
    /// </summary>
    /// <param name="audioName">背景音乐名称</param>
    public void PlayBgMusic(string audioName)
    {
        // A track with the same clip name as the current one is ignored. After StopBgMusic the
        // clip is null, so any name counts as new.
        string currentName = m_bgMusic.clip == null ? string.Empty : m_bgMusic.clip.name;
        if (currentName != audioName)
        {
            // Only one track change runs at a time. A newer request stops the previous load before
            // it can swap the clip.
            if (changemusicCoroutine != null)
            {
                StopCoroutine(changemusicCoroutine);
            }
            changemusicCoroutine = StartCoroutine(ChangeMusicCo(audioName));
        }
    }

    /// <summary>
    /// 过渡衔接背景音乐
    /// </summary>
    /// <param name="audioName"></param>
    private IEnumerator ChangeMusicCo(string audioName)
    {
        ResourceRequest request = Resources.LoadAsync("Music/" + audioName);
        while (!request.isDone)
        {
            yield return null;
        }

        AudioClip clip = request.asset as AudioClip;
        if (clip != null)
        {
            if (m_bgMusic.isPlaying)
            {
                // Kills any running fade first. The old track then fades to silence over 2
                // seconds, the new one starts and fades up to musicVolume over 2 seconds, and the
                // old clip is unloaded.
                m_bgMusic.DOKill();
                m_bgMusic.DOFade(0, 2).OnComplete(() =>
                {
                    AudioClip toUnLoad = m_bgMusic.clip;
                    StopBgMusic();
                    m_bgMusic.clip = clip;
                    m_bgMusic.Play();
                    m_bgMusic.DOFade(musicVolume, 2);
                    Resources.UnloadAsset(toUnLoad);
                    toUnLoad = null;
                });
            }
            else
            {
                // Nothing is playing, so there is no fade: the new track starts at full
                // musicVolume.
                m_bgMusic.clip = clip;
                m_bgMusic.Play();
                m_bgMusic.volume = musicVolume;
            }
        }
        else
        {
            Debug.Log("没找到音乐！");
        }
    }

    /// <summary>
    /// 停止背景音乐
    /// </summary>
    public void StopBgMusic()
    {
        m_bgMusic.DOKill();
        m_bgMusic.Stop();
        // Clearing the clip makes PlayBgMusic treat the next request as a change, even for the
        // same track.
        m_bgMusic.clip = null;
    }

    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="audioName">音效名称</param>
    public void PlayEffect(string audioName, bool tunePitch = false)
    {
        AudioClip audioClip = GetSFX(audioName);
        //从资源池子里找到一个不播放的
        AudioSource source = null;
        // The loop does not break, so the highest-index idle source is used.
        for (int i = 0; i < sfxPoolSize; i++)
        {
            if (!m_effectSounds[i].isPlaying)
            {
                source = m_effectSounds[i];
            }
        }
        //所有的都在播放？ 
        if (source != null)
        {
            if (tunePitch)//要变声（只对非长音频音效有效）
            {
                // Pooled sources are reused, so pitch is set on every play: random between 0.9 and
                // 1.1 when requested, otherwise reset to 1.
                source.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
            }
            else
            {
                source.pitch = 1f;
            }
            if (source.clip != audioClip)
            {
                source.clip = audioClip;
            }
            source.Play();
        }
    }

    /// <summary>
    /// 获取音效
    /// </summary>
    /// <param name="audioName"></param>
    /// <returns></returns>
    private AudioClip GetSFX(string audioName)
    {
        if (!loadedSFX.ContainsKey(audioName))
        {
            //如果缓存里面的字典没有这个audioName对应的AudioClip存储起来
            loadedSFX.Add(audioName, Resources.Load("Sound/" + audioName) as AudioClip);
        }
        return loadedSFX[audioName];
    }

    /// <summary>
    /// Empties the clip cache so later effects are loaded from Resources again.
    /// </summary>
    public void ClearBuffer()
    {
        loadedSFX.Clear();
    }
    #endregion
}
