using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 声音管理：背景音乐、音效、语音、循环音效和震动
/// 声源挂在一个常驻的GameObject上（唯一的AudioListener也在上面）
/// </summary>
public static class SoundManager
{
    /// <summary>
    /// 当前背景音乐
    /// </summary>
    public class MusicLayer
    {
        public string MusicName;

        public MusicLayer(string musicName)
        {
            MusicName = musicName;
        }
    }

    private const string KEY_MUSIC_ENABLE = "sound_music_enable";
    private const string KEY_AUDIO_ENABLE = "sound_audio_enable";
    private const string KEY_SHOCK_ENABLE = "sound_shock_enable";

    private const string BTN_CLICK_SND = "anniu";       // 按钮点击
    private const string LOOP_SND = "feixing";          // 飞行循环音效
    private const float REPEAT_INTERVAL = 0.05f;        // 同一音效最短间隔（秒）

    private static GameObject s_host;
    private static AudioSource s_musicSource;
    private static AudioSource s_audioSource;
    private static AudioSource s_voiceSource;
    private static AudioSource s_loopSource;
    private static Dictionary<string, float> s_lastPlayTime = new Dictionary<string, float>();

    public static MusicLayer CurrentMusicLayer { get; private set; }

    public static bool MusicEnable
    {
        get { return GetFlag(KEY_MUSIC_ENABLE); }
        set
        {
            SetFlag(KEY_MUSIC_ENABLE, value);
            if (!value)
            {
                if (s_musicSource != null)
                {
                    s_musicSource.Stop();
                }
            }
            else if (CurrentMusicLayer != null)
            {
                LoadAndPlayMusic(CurrentMusicLayer.MusicName);
            }
        }
    }

    public static bool AudioEnable
    {
        get { return GetFlag(KEY_AUDIO_ENABLE); }
        set
        {
            SetFlag(KEY_AUDIO_ENABLE, value);
            if (!value && s_host != null)
            {
                s_voiceSource.Stop();
                s_loopSource.Stop();
            }
        }
    }

    public static bool ShockEnable
    {
        get { return GetFlag(KEY_SHOCK_ENABLE); }
        set { SetFlag(KEY_SHOCK_ENABLE, value); }
    }

    /// <summary>
    /// 循环播放背景音乐
    /// </summary>
    public static void PlayMusic(string musicName)
    {
        if (string.IsNullOrEmpty(musicName))
        {
            return;
        }
        if (CurrentMusicLayer != null && CurrentMusicLayer.MusicName == musicName
            && s_musicSource != null && s_musicSource.isPlaying)
        {
            return;
        }
        CurrentMusicLayer = new MusicLayer(musicName);
        if (MusicEnable)
        {
            LoadAndPlayMusic(musicName);
        }
    }

    public static void StopMusic()
    {
        CurrentMusicLayer = null;
        if (s_musicSource != null)
        {
            s_musicSource.Stop();
            s_musicSource.clip = null;
        }
    }

    /// <summary>
    /// 播放音效，同一音效短时间内只播一次
    /// </summary>
    public static void PlayAudio(string audioName)
    {
        if (string.IsNullOrEmpty(audioName) || !AudioEnable)
        {
            return;
        }
        float now = Time.realtimeSinceStartup;
        float last;
        if (s_lastPlayTime.TryGetValue(audioName, out last) && now - last < REPEAT_INTERVAL)
        {
            return;
        }
        s_lastPlayTime[audioName] = now;
        PlayOneShot(audioName);
    }

    /// <summary>
    /// 播放音效，不去重（连续吃金币等）
    /// </summary>
    public static void PlayAudioNormally(string audioName)
    {
        if (string.IsNullOrEmpty(audioName) || !AudioEnable)
        {
            return;
        }
        PlayOneShot(audioName);
    }

    /// <summary>
    /// 播放语音，打断当前语音
    /// </summary>
    public static void PlayVoice(string voiceName)
    {
        if (string.IsNullOrEmpty(voiceName) || !AudioEnable)
        {
            return;
        }
        Singleton<AssetMgr>.Instance.LoadSound(voiceName, (AudioClip clip) =>
        {
            if (clip == null)
            {
                return;
            }
            AudioSource source = VoiceSource;
            source.Stop();
            source.clip = clip;
            source.Play();
        });
    }

    public static void PlayBtnClickSnd()
    {
        PlayAudio(BTN_CLICK_SND);
    }

    public static void StopLoopAudioPlay()
    {
        if (s_loopSource != null)
        {
            s_loopSource.Stop();
        }
    }

    public static void ResumeLoopAudioPlay()
    {
        if (!AudioEnable)
        {
            return;
        }
        Singleton<AssetMgr>.Instance.LoadSound(LOOP_SND, (AudioClip clip) =>
        {
            if (clip == null)
            {
                return;
            }
            AudioSource source = LoopSource;
            source.clip = clip;
            source.loop = true;
            source.Play();
        });
    }

    public static void Vibrate()
    {
        if (ShockEnable)
        {
            Handheld.Vibrate();
        }
    }

    private static void LoadAndPlayMusic(string musicName)
    {
        Singleton<AssetMgr>.Instance.LoadSound(musicName, (AudioClip clip) =>
        {
            // 加载期间可能已换了音乐或关闭了音乐
            if (clip == null || CurrentMusicLayer == null || CurrentMusicLayer.MusicName != musicName || !MusicEnable)
            {
                return;
            }
            AudioSource source = MusicSource;
            source.clip = clip;
            source.loop = true;
            source.Play();
        });
    }

    private static void PlayOneShot(string audioName)
    {
        Singleton<AssetMgr>.Instance.LoadSound(audioName, (AudioClip clip) =>
        {
            if (clip != null)
            {
                AudioEffectSource.PlayOneShot(clip);
            }
        });
    }

    private static bool GetFlag(string key)
    {
        return !PlayerPrefs.HasKey(key) || PlayerPrefs.GetInt(key) != 0;
    }

    private static void SetFlag(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        PlayerPrefs.Save();
    }

    private static AudioSource MusicSource
    {
        get { CreateHost(); return s_musicSource; }
    }

    private static AudioSource AudioEffectSource
    {
        get { CreateHost(); return s_audioSource; }
    }

    private static AudioSource VoiceSource
    {
        get { CreateHost(); return s_voiceSource; }
    }

    private static AudioSource LoopSource
    {
        get { CreateHost(); return s_loopSource; }
    }

    private static void CreateHost()
    {
        if (s_host != null)
        {
            return;
        }
        s_host = new GameObject("SoundManager");
        Object.DontDestroyOnLoad(s_host);
        s_host.AddComponent<AudioListener>();
        s_musicSource = s_host.AddComponent<AudioSource>();
        s_audioSource = s_host.AddComponent<AudioSource>();
        s_voiceSource = s_host.AddComponent<AudioSource>();
        s_loopSource = s_host.AddComponent<AudioSource>();
    }
}
