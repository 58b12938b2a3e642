/*
 * Plays a list of clips together, each on its own looping AudioSource added to this object in
 * Start, and switches them between playing and paused. Each switch also changes which of two
 * buttons is visible. The static ifPlaySong flag holds the shared state, and SwapSongState reads
 * it to choose its branch.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SongControl : MonoBehaviour
{
    [Header("[播放音乐按钮]")]
    public Button playMusicBtn;
    [Header("[关闭音乐按钮]")]
    public Button stopMusicBtn;
    [Header("[需要控制的声音]")]
    public List<AudioClip> audioClipList = new List<AudioClip>();

    /// <summary>
    /// Filled in Start in the same order as audioClipList; the other methods act only on this list.
    /// </summary>
    private List<AudioSource> audioSourceList = new List<AudioSource>();
    /// <summary>
    /// Static, so every SongControl shares this one value.
    /// </summary>
    public static bool ifPlaySong = true;

    private void Start ()
    {
        for (int i = 0; i < audioClipList.Count; i++)
        {
            AudioSource songAudio = gameObject.AddComponent<AudioSource>();
            songAudio.clip = audioClipList[i];
            songAudio.loop = true;
            audioSourceList.Add(songAudio);
        }
        SongPlay();
    }

    /// <summary>
    /// 播放音乐方法
    /// </summary>
    public void SongPlay()
    { 
        foreach (AudioSource songAudio in audioSourceList)
        {
            // Full volume is set again on every play, whatever the volume was before.
            songAudio.volume = 1f;
            songAudio.Play();
        }
        ifPlaySong = true;
        playMusicBtn.gameObject.SetActive(true);
        stopMusicBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// 停止音乐方法
    /// </summary>
    public void SongStop()
    {
        foreach (AudioSource songAudio in audioSourceList)
        {
            songAudio.Stop();
        }
        ifPlaySong = false;
    }

    /// <summary>
    /// 暂停
    /// </summary>
    public void SongPause()
    {
        foreach (AudioSource songAudio in audioSourceList)
        {
            songAudio.Pause();
        }
        ifPlaySong = false;
    }

    /// <summary>
    /// 转换状态
    /// </summary>
    public void SwapSongState()
    {
        if (ifPlaySong)
        {
            // Pause rather than Stop, so the next SongPlay resumes each clip where it left off.
            SongPause();
            playMusicBtn.gameObject.SetActive(false);
            stopMusicBtn.gameObject.SetActive(true);
        }
        else
        {
            SongPlay();
            playMusicBtn.gameObject.SetActive(true);
            stopMusicBtn.gameObject.SetActive(false);
        }
    }

}
