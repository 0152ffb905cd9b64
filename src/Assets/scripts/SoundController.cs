using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

// statická kontrolér, který se stará o schránky zvukových kanálů a přehrávání hudby
public class SoundController : MonoBehaviour {

    // zvuky
    public AudioClip buttonClick;
    public AudioClip tileRemoved;
    public AudioClip tileShuffleIn;
    public AudioClip tileShuffleOut;
    public AudioClip lockedTile;
    public AudioClip screenChange;
    public AudioClip finishedStarLand;
    public static bool muteSounds = false;
    public static bool muteMusic = false;
    static bool muteVibrations = false;
    public AudioSource[] soundChannels;
    static int currentSoundChannelOrdinal = 0;

    // music
    AudioSource musicChannel;
    public AudioClip[] musicTrackListMenu;
    public AudioClip[] musicTrackListIngame;
    static int currentMusicTrackOrdinal = 0;
    static List<AudioClip> musicTrackList;
    public bool musicShuffleMode = true;


    /// <summary>
    /// The first instance that wakes becomes the singleton. The static methods reach its fields
    /// through it.
    /// </summary>
    static SoundController singleton = null;

    void Awake () {
        if (singleton != null) {
            // Removes only this component from a later copy, not its game object.
            Destroy(this);
            return;
        }
        singleton = this;
        DontDestroyOnLoad(this);

        musicChannel = gameObject.AddComponent<AudioSource>();
        // The inspector sets only the array length; every slot is replaced by a new AudioSource on
        // this object.
        for (int i = 0; i < soundChannels.Length; i++) {
            soundChannels[i] = gameObject.AddComponent<AudioSource>();
        }

        // Reads the singleton's channels, so it must run after the singleton and the channels are
        // set.
        onVolumeChanged();
        // Most static music methods use musicTrackList without a null check, so a list has to
        // exist before any track is played.
        selectTrackList("menu");

        currentMusicTrackOrdinal = 0;
        playThisMusic(currentMusicTrackOrdinal);
    }

    void Update () {
    }

    public static void playThisMusic(AudioClip musicClip) { // přejde na zadanou hudbu v seznamu stop
        
        if (singleton == null || musicClip == null) {
            return;
        }
        // Only clips in the current track list are found; any other clip is ignored.
        for (int i = 0; i < musicTrackList.Count; i++) { 
            if (musicClip == musicTrackList[i]) {
                playThisMusic(i);
                return;
            }
        }
    }

    public static void playThisMusic(int musicOrdinal) { // přejde na zadanou hudbu v seznamu stop
        if (musicOrdinal >= musicTrackList.Count) { return; }
        // Asking again for the track that is already playing does not restart it.
        if (musicOrdinal == currentMusicTrackOrdinal) {
            if (singleton.musicChannel.isPlaying) {
                return; // nezabíralo by se o nic
            }
        }

        currentMusicTrackOrdinal = musicOrdinal;
        playPreparedMusicNow();
    }

    public static void playNextMusicInList() { // přejde na další hudbu v seznamu
        musicSetupNextTrack();
        playPreparedMusicNow();
    }

    public static void playCurrentMusicIfStopped() {
        if (!singleton.musicChannel.isPlaying) {
            playPreparedMusicNow();
        }
    }

    private static void playPreparedMusicNow() { // přehraje nastavenou hudbu
        if (singleton.musicChannel != null) {
            if (singleton.musicChannel.isPlaying) {
                // An ordinal out of range, or the same clip already playing, counts as "already
                // playing".
                if (currentMusicTrackOrdinal >= musicTrackList.Count || singleton.musicChannel.clip == musicTrackList[currentMusicTrackOrdinal]) {
                    return; // již se to hraje, nezabíralo by se to o nic
                }
            }
        }

        stopMusicNow();
        // Started by name so that StopCoroutine("musicThread") can stop it; the string must match
        // the method name.
        singleton.StartCoroutine("musicThread");
    }

    public static void stopMusicNow() { // vypne muziku
        singleton.StopCoroutine("musicThread");
        singleton.musicChannel.Stop();
    }

    /// <summary>
    /// Runs until stopped. With an empty list or a null clip it waits 3 s and moves on. The wait
    /// goes in 0.5 s steps, so a 10.3 s clip waits 10 s.
    /// </summary>
    private IEnumerator musicThread() {
        while (true) { 
            float length = 3f;
            if (musicTrackList.Count != 0) {
                // Keeps the ordinal in range after a switch to a shorter list.
                currentMusicTrackOrdinal %= musicTrackList.Count;
                AudioClip ac = musicTrackList[currentMusicTrackOrdinal];
                if (ac) {
                    musicChannel.clip = ac;
                    musicChannel.Play();
                    length = ac.length;
                }
            }
            while (length >= 0.5f) {
                yield return new WaitForSeconds(0.5f);
                length -= 0.5f;
            }
            musicSetupNextTrack();
        }
    }

    private static void musicSetupNextTrack() { // zjistí, která další hudba se má hrát
        // Shuffle always picks an index other than the current one, which is only possible with at
        // least two tracks.
        if (singleton.musicShuffleMode && musicTrackList.Count > 1) {
            int old = currentMusicTrackOrdinal;
            do {
                currentMusicTrackOrdinal = UnityEngine.Random.Range(0, musicTrackList.Count);
            } while (currentMusicTrackOrdinal == old);
        } else {
            currentMusicTrackOrdinal++;
        }
        if (musicTrackList.Count != 0) {
            currentMusicTrackOrdinal %= musicTrackList.Count;
        }
    }

    private void playSound(AudioClip ac, bool singleInstanceOnly = false) { // obecná funkce pro hraní zvuku v dalším v pořadí volném kanálu
        if (ac == null || soundChannels.Length == 0) { return; }
        // A clip marked single-instance is skipped while it is playing on any channel.
        if (singleInstanceOnly) {
            foreach (AudioSource sc in soundChannels) {
                if (sc.clip == ac) { 
                    if (sc.isPlaying) { return; } // single instance only
                }
            }
        }
        // Channels are used round robin. When all are busy, the next channel's sound is cut off by
        // the new one.
        currentSoundChannelOrdinal = (currentSoundChannelOrdinal + 1) % soundChannels.Length;
        if (soundChannels[currentSoundChannelOrdinal] != null) {
            soundChannels[currentSoundChannelOrdinal].clip = ac;
            soundChannels[currentSoundChannelOrdinal].Play();
        }
    }
    public static void playButtonClick() { // přehraje zvuk zmáčknutí tlačítka
        if (singleton != null) {
            singleton.playSound(singleton.buttonClick);
        }
    }
    public static void playTileRemoved() { // přehraje zvuk kostky, která byla odstraněna
        if (singleton != null) {
            singleton.playSound(singleton.tileRemoved);
        }
    }
    public static void playTileShuffleIn() { // přehraje zvuk příletu kostek při zamíchání
        if (singleton != null) {
            singleton.playSound(singleton.tileShuffleIn, true);
        }
    }
    public static void playTileShuffleOut() { // přehraje zvuk odletu kostek při zamíchání
        if (singleton != null) {
            singleton.playSound(singleton.tileShuffleOut, true);
        }
    }
    public static void playLockedTile() { // přehraje zvuk kliknutí na kostku, která je zamčená
        if (singleton != null) {
            singleton.playSound(singleton.lockedTile, true);
        }
    }
    public static void playScreenChange() { // přehraje zvuk posunu mezi obrazovkami v hlavní scéně
        if (singleton != null) {
            singleton.playSound(singleton.screenChange, true);
        }
    }
    public static void playFinishedStarLand() { // přehraje zvuk dopadu hvězdiček na hotovém konci levelu
        if (singleton != null) {
            singleton.playSound(singleton.finishedStarLand);
        }
    }

    /// <summary>
    /// Stored 0 means disabled; a missing key keeps the current mute flag. It dereferences the
    /// singleton, so it must not run before Awake.
    /// </summary>
    public static void onVolumeChanged() { // odchytí event, kdy se změni hodnota hlasitosti a zjiští z herních proměných cestou PlayerPrefs, jestli se změnilo mutnutí hudby a zvuků
        if (PlayerPrefs.HasKey("music_enabled")) {
            muteMusic = PlayerPrefs.GetInt("music_enabled") == 0;
        }
        if (PlayerPrefs.HasKey("sound_enabled")) {
            muteSounds = PlayerPrefs.GetInt("sound_enabled") == 0;
        }
        if (PlayerPrefs.HasKey("vibration_enabled")) {
            muteVibrations = PlayerPrefs.GetInt("vibration_enabled") == 0;
        }
        singleton.musicChannel.mute = muteMusic;
        foreach (AudioSource sc in singleton.soundChannels) {
            sc.mute = muteSounds;
        }
    }

    public static void selectTrackList(string trackListName) { // přepne na nový seznam muziky
        if (singleton == null) { return; }
        // An unknown list name leaves the list empty; the music loop then idles in 3 s steps. The
        // current ordinal is kept and taken modulo the new length.
        musicTrackList = new List<AudioClip>();

        if(trackListName == "menu"){
            musicTrackList.AddRange(singleton.musicTrackListMenu);
        }
        if (trackListName == "ingame") {
            musicTrackList.AddRange(singleton.musicTrackListIngame);
        }
    }

    public static void vibrate() {
        if (!muteVibrations) {
            Handheld.Vibrate();
        }
    }
}
