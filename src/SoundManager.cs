/*
 * Drives the game's three audio sources: era-specific background songs, a separate phone music
 * track and per-room ambient loops. One-shot effects go through MasterAudio by name. Start and era
 * changes pick the clip arrays, StartNextSong plays a song set to loop a random number of times,
 * and Update watches the playhead to count loops. After the last loop the song fades out and a
 * random silence timer runs before the next song. Opening the phone pauses the main song and fades
 * in the phone track, and closing it reverses that; static flags hold the music and sound settings
 * read by the static play helpers.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using DarkTonic.MasterAudio;

public class SoundManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake; the static helpers below dereference it, so they need a scene instance that
	/// has already woken.
	/// </summary>
	public static SoundManager Instance;
	public AudioSource MusicMain;
	public AudioSource MusicPhone;
	public AudioSource SoundAmbient;
	
	/// <summary>
	/// Points at one of the era arrays, chosen in OnEraChange; StartNextSong walks through it in
	/// order.
	/// </summary>
	AudioClip[] SongClips;
	public AudioClip[] Era1Clips;
	public AudioClip[] Era2Clips;
	public AudioClip[] Era3Clips;
	AudioClip[] AmbientClips;
	public AudioClip[] Era1AmbientClips;
	public AudioClip[] Era2AmbientClips;
	public AudioClip[] Era3AmbientClips;

	/// <summary>
	/// Read by Start and by the static helpers; SoundToggle and MusicToggle flip them and save the
	/// muted state.
	/// </summary>
	[NonSerialized]
	public static bool isMusicEnabled=true;
	[NonSerialized]
	public static bool isSoundEnabled=true;

	/// <summary>
	/// Mirrored from the sources each frame, in the editor only, for inspection.
	/// </summary>
	public float MusicMainTime=0;
	public float MusicPhoneTime=0;
	public float AmbientTime=0;
	/// <summary>
	/// When set, Update cuts the current song to its last 5 seconds, or the current silence to 5
	/// more seconds, and then clears it.
	/// </summary>
	public bool SkipToEnd=false;

	float _MusicVolume = 0.5f;
	float _VolumeOnPhone = 0.3f;

	/// <summary>
	/// The silence between songs is a float drawn from this range, in seconds.
	/// </summary>
	float _fSilenceSecsMin = 20;
	float _fSilenceSecsMax = 40;
	/// <summary>
	/// StartNextSong treats the upper bound as exclusive for long songs and inclusive for short
	/// ones.
	/// </summary>
	int _iLoopsMin = 1;
	int _iLoopsMax = 3;
	
	int _iCurrentSong = 0;
	int _iLoopTotal = 0;
	int _iCurrentLoops=0;
	bool _bSilenceTimerRunning=false;
	float _fSilenceTime=0;
	/// <summary>
	/// These two flags alternate, so each pass through the end of the clip and each return to its
	/// start is handled once.
	/// </summary>
	bool _bOnWillLoopTriggered=false;
	bool _bOnSongStartedTriggered=false;
	/// <summary>
	/// False until a song has been started since startup or the last era change; OnClosePhone uses
	/// it to choose between starting a fresh song and resuming.
	/// </summary>
	bool _bMusicFirstStartedYet = false;

	float _fTimer = 0; // silence timer

	bool DebugQuickTest = false;
	bool DebugVerbose = false;
	
	void Awake ()
	{
		Instance=this;
	}
	// Use this for initialization
	void Start () {
		// sound & load up music
		MasterAudio.MixerMuted=!isSoundEnabled;
		
		MusicMainTime=0;
		MusicPhoneTime=0;
		AmbientTime=0;
		SkipToEnd=false;
		
		// Passing true selects the era clips without starting ambient there, since Start does that
		// itself below.
		OnEraChange(true);
		
		if (isMusicEnabled) StartNextSong();
		if (isSoundEnabled) StartAmbient();
	}
	
	void OnWillLoop()
	{
		// Called once near the end of each pass. Example: with _iLoopTotal 2, the first call makes
		// the count 1 and lets the clip loop; the second makes it 2, turns looping off so the clip
		// ends, fades it over 3 seconds and starts the silence timer.
		_iCurrentLoops++;
		if (_iCurrentLoops>=_iLoopTotal)
		{
			// start silence
			if (DebugVerbose) D.Log("[SoundManager] End of loops: {0} Fading Out",_iCurrentLoops);
			
			MusicMain.loop=false;
			FadeOut(MusicMain, 3,false);
			
			// The float overload of Range, so any value from 20 to 40 seconds.
			_fSilenceTime = UnityEngine.Random.Range(_fSilenceSecsMin, _fSilenceSecsMax);
			if (DebugQuickTest) _fSilenceTime=8;
			
			_fTimer = 0;
			_bSilenceTimerRunning=true;
			if (DebugVerbose) D.Log ("[SoundManager] Silence Timer Started: "+_fSilenceTime);
		}else{		
			if (DebugVerbose) D.Log ("[SoundManager] Will Loop in 3 Seconds - LoopCount: "+_iCurrentLoops);
		}
	}	
	
	void OnSongLooped()
	{
		if (DebugQuickTest)
		{	
			// Quick-test mode only: jumps near the end so loops can be checked fast.
			MusicMain.time=MusicMain.clip.length-8;
		}
	}
	
	void OnSilenceComplete()
	{
		StartNextSong();
	}

	public void OnRoomChange()
	{
		if (DebugVerbose) D.Log ("[SoundManager] Room Change: "+NewsTicker.CurrentRoom);
		
		if (isSoundEnabled) StartAmbient();
	}

	public void OnEraChange(bool bStartup = false)
	{
		// Eras not listed here leave the previous arrays in place.
		switch (EraManager.currentEra)
		{
			case GameEra.Modern:
			{
				SongClips=Era1Clips;	
				AmbientClips=Era1AmbientClips;
				break;
			}
				
			case GameEra.Prehistoric:
			{
				SongClips=Era2Clips;
				AmbientClips=Era2AmbientClips;
				break;
			}
				
			case GameEra.Futuretopia:
			{
				SongClips=Era3Clips;
				AmbientClips=Era3AmbientClips;
				break;
			}
		}
		// Resets to the first song of the new era; music restarts later through
		// OnEraChangeAnimationComplete or OnClosePhone.
		_iCurrentSong=0; 
		_bMusicFirstStartedYet = false;

		// At startup Start begins ambient itself, so only later era changes refresh it here.
		if (isSoundEnabled && !bStartup) 
			OnRoomChange();
	}
	
	public void OnEraChangeAnimationComplete()
	{
		if (isMusicEnabled) StartNextSong();
	}
	
	
	void StartNextSong()
	{
		_bMusicFirstStartedYet = true;

		// Takes the song at the index, then advances the index, wrapping to 0 below once it passes
		// the last song.
		MusicMain.clip=SongClips[_iCurrentSong];
		_iCurrentSong++;
		
		// special case - randomness for long songs
		if (MusicMain.clip.length>110f) 
		{
			// The int overload of Range excludes the maximum, so songs over 110 seconds get 1 or 2
			// loops and shorter ones get 1 to 3.
			_iLoopTotal=UnityEngine.Random.Range(_iLoopsMin, _iLoopsMax);
		}else{
			_iLoopTotal=UnityEngine.Random.Range(_iLoopsMin, _iLoopsMax+1);
		}
		
		_iCurrentLoops=0;
		MusicMain.time=0;
		
		if (_iCurrentSong>=SongClips.Length) _iCurrentSong=0;
		
		if (DebugVerbose) D.Log ("[SoundManager] Playing song {0} for {1} loops",MusicMain.clip.name,_iLoopTotal);
		
		if (DebugQuickTest) 
		{
			_iLoopTotal=1;	// at least two OnWillLoops will trigger
			MusicMain.time=MusicMain.clip.length-8;
		}
		
		// The song starts at time 0, so the start flag is set now and the end-of-pass check is
		// armed.
		_bOnWillLoopTriggered=false;
		_bOnSongStartedTriggered=true;
		
		_bSilenceTimerRunning=false;
		// Looping stays on until OnWillLoop turns it off on the final pass.
		MusicMain.loop=true;
		// FadeIn sets the volume to 0 and tweens it up over 1 second, undoing the fade-out left on
		// the previous song.
		FadeIn(MusicMain);
		MusicMain.Play();
	}
	
	void Update()
	{
		if (Application.isEditor)
		{
			if (MusicMain.isPlaying) MusicMainTime=MusicMain.time;
			if (MusicPhone.isPlaying) MusicPhoneTime=MusicPhone.time;
			if (SoundAmbient.isPlaying) AmbientTime=SoundAmbient.time;
		}
		
		if (!isMusicEnabled) return;
		// Nothing is counted while the phone is open, so silence does not elapse and loops are not
		// counted during phone use.
		if (SmartPhone.Instance.isPhoneOpen) return;
		
		if (_bSilenceTimerRunning)
		{	
			// Called to end silence period early
			if (SkipToEnd)
			{
				SkipToEnd=false;	
				D.LogD("DEBUG: Silence timer shortened to 5 seconds.");
				// Example: 12 seconds into a silence, the target becomes 17.
				_fSilenceTime=_fTimer+5;
			}
			
			_fTimer+=Time.deltaTime;
			if (_fTimer > _fSilenceTime)
			{		
				_bSilenceTimerRunning=false;	
				OnSilenceComplete();
			}
		}else{
			if (MusicMain.isPlaying)
			{	
				// Called to end current song early
				if (SkipToEnd)
				{
					SkipToEnd=false;	
					D.LogD("DEBUG: Skipping to last 5 seconds of song.");
					MusicMain.time=MusicMain.clip.length-5;
				}
				
				// Because song clips play gapless we simulate faded loops anyway - gotta love it!
				if (!_bOnWillLoopTriggered && MusicMain.time > MusicMain.clip.length-3)
				{
					_bOnWillLoopTriggered=true; // bool to avoid doing this loads of times
					_bOnSongStartedTriggered=false;   // reset so next trigger plays again
					OnWillLoop();
				}
				// After the wrap the time drops below 5, which re-arms the end check for the next
				// pass.
				if (!_bOnSongStartedTriggered && MusicMain.time < 5) // silly hack because we don't know when its looped
				{
					_bOnSongStartedTriggered=true;
					_bOnWillLoopTriggered=false; // reset so next trigger plays again
					OnSongLooped();					
				}
			}
		}
	}
	
	void FadeOut(AudioSource aSource, float time=3, bool bPause = false)
	{
		HOTween.Kill(aSource);	// kill tweens working on source 
		// With bPause false the source keeps playing at volume 0 until a later FadeIn.
		HOTween.To(aSource, time, new TweenParms()
				.Prop("volume", 0)
				.Ease(EaseType.Linear)
				.OnComplete(()=>{
					if(bPause) aSource.Pause();
			}));
	}
	void FadeIn(AudioSource aSource, float time=1)
	{
		float vol = _MusicVolume;
		// The phone track gets a lower target volume than the main songs.
		if (aSource.clip.name == "On the phone_loop")
			vol = _VolumeOnPhone;

		// Killing first stops a running fade-out from pulling the volume back down.
		HOTween.Kill(aSource);
		aSource.volume=0;
		HOTween.To(aSource, time, new TweenParms()
				.Prop("volume", vol)
				.Ease(EaseType.Linear)
				.OnComplete(()=>{}));
	}
	
	void StartAmbient()
	{
		// Rooms are numbered from 1, so room 1 uses element 0.
		AudioClip clip = AmbientClips[NewsTicker.CurrentRoom-1];
		if (SoundAmbient.clip != clip)
		{	
			if (DebugVerbose) D.Log ("[SoundManager] Ambient clip changed to: "+clip.name);
			SoundAmbient.clip=clip;
			SoundAmbient.Play ();
		}
		// With the same clip it is only resumed if paused or stopped, not restarted.
		if (!SoundAmbient.isPlaying) SoundAmbient.Play ();
	}
	
	public void SoundToggle()
	{
		MasterAudio.MixerMuted=!MasterAudio.MixerMuted;
		// The flag follows the mixer state after the flip.
		isSoundEnabled=!MasterAudio.MixerMuted;							// store for later
		// The saved value is the muted state, the inverse of the flag.
		MySettings.Save(SaveKeys.SoundMuted, !isSoundEnabled);
		
		if (!isSoundEnabled)
		{
			SoundAmbient.Pause();	
		}else{
			if (!SoundAmbient.isPlaying) 
			{	
				// No clip yet means ambient was never started, so the room clip is chosen first.
				if (SoundAmbient.clip==null)
					StartAmbient();
				else
					SoundAmbient.Play ();	
			}
		}
	}

	public void MusicToggle()
	{
		isMusicEnabled=!isMusicEnabled;
		MySettings.Save(SaveKeys.MusicMuted, !isMusicEnabled);

		// Acts on the phone track, not the main song.
		if (isMusicEnabled)	
		{
			// With a zero silence length, a running silence timer ends at the next Update that
			// counts it.
			_fSilenceTime=0;
			FadeIn(MusicPhone, 0.25f);
			MusicPhone.Play();
		}else{
			// Fades over 0.25 seconds, then pauses.
			FadeOut(MusicPhone, 0.25f, true);
		}
	}

	public void OnOpenPhone()
	{	
		// Paused at its current position so OnClosePhone can resume it.
		MusicMain.Pause();
		if (isMusicEnabled) 
		{
			FadeIn(MusicPhone,0.5f);
			MusicPhone.Play();
		}
	}
	
	public void OnClosePhone()
	{
		MusicPhone.Pause();
		// During silence nothing resumes; the timer restarts music when it ends.
		if (isMusicEnabled && !_bSilenceTimerRunning)	
		{
			if (!_bMusicFirstStartedYet)
				StartNextSong();
			else
			{
				FadeIn(MusicMain,0.5f);
				MusicMain.Play(); 	
			}
		}
	}

	
	/// <summary>
	/// Pausing mutes everything; resuming restores the mixer to the sound setting and resumes music
	/// through OnClosePhone.
	/// </summary>
	public static void PauseAll(bool bPause)
	{
		if (bPause) // mute app
		{
			Instance.MusicMain.Pause();
			Instance.MusicPhone.Pause();
			Instance.SoundAmbient.Pause();
			
			MasterAudio.MixerMuted=true;
		}else{
			MasterAudio.MixerMuted=!isSoundEnabled;
			Instance.OnClosePhone();
			
			// resume ambient
			if (isSoundEnabled) Instance.SoundAmbient.Play();
		}
	}

	public static void MuteMusicAndAmbientTemporarily()
	{
		// The main song fades over 0.25 seconds and then pauses, so OnClosePhone can resume it
		// later.
		Instance.FadeOut(Instance.MusicMain, 0.25f, true);
		Instance.SoundAmbient.Pause();
	}

	public static void MuteMusicAndAmbientReset()
	{
		// should only be called on exit yes/cancel from phone state
		
		Instance.OnClosePhone();
		if (isSoundEnabled) Instance.SoundAmbient.Play();
	}
	
	public static string GetEraSoundString(SoundName snd)
	{
		// Example: in an era whose integer value is 2, drone_loop becomes "Era2DroneLoop"; in
		// Modern, and for other names, the enum name is used as is.
		string sText = snd.ToString();

		if (EraManager.currentEra != GameEra.Modern)
		{
			switch (snd)
			{
				case SoundName.drone_loop: {sText=string.Format("Era{0}DroneLoop",(int)EraManager.currentEra); break; }
				case SoundName.drone_dropbox: {sText=string.Format("Era{0}DroneTap",(int)EraManager.currentEra); break; }
			}
		}

		return sText;
	}

	public static void PlayEraSound(SoundName snd, float volume = 1.0f, float pitch = 1.0f)
	{
		if (!isSoundEnabled)
			return;
		
		PlaySound(GetEraSoundString(snd), volume, pitch);
	}
	
	// Stop immediately an era names sound
	public static void StopEraSound(SoundName snd)
	{
		// Stops regardless of the sound setting.
		StopSound(GetEraSoundString(snd));
	}

	// Played just once, do not store
	public static void PlaySound(SoundName snd, float volume = 1.0f, float pitch = 1.0f)
	{
		if (!isSoundEnabled)
			return;

		// The enum's name is the sound name passed to MasterAudio.
		PlaySound(snd.ToString(), volume, pitch);
	}
	
	public static void PlaySound(string snd, float volume = 1.0f, float pitch = 1.0f)
	{
		if (!isSoundEnabled)
			return;

		MasterAudio.PlaySoundAndForget(snd, volume, pitch);
	}
	
	public static void StopSound(SoundName snd)
	{
		StopSound(snd.ToString());
	}
	
	public static void StopSound(string snd)
	{
		MasterAudio.StopAllOfSound(snd);
	}
	
	public static void FadeStopSound(SoundName snd)
	{
		// Fades every playing instance of the sound out over 0.5 seconds.
		MasterAudio.FadeOutAllOfSound(snd.ToString(), 0.5f);
	}
}
