using UnityEngine;

public class SoundManager : SSingleton<SoundManager>
{
    public AudioClip[] clips = new AudioClip[0];

    AudioSource source;

    void Awake()
    {
        _instance = this;
        source = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// Plays the clip of that name once; nothing while the sound option is off or no clip has the name.
    /// </summary>
    public void Play(string name)
    {
        if (!UserData.Current.Music)
            return;
        foreach (var clip in clips)
        {
            if (clip != null && clip.name == name)
            {
                source.PlayOneShot(clip);
                return;
            }
        }
    }
}
