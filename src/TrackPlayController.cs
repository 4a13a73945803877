/*
 * Runs one play session of a track. Init builds the level, binds FireAndIce and the start audio to
 * the seek tile, and starts track and music loading; whichever finishes second raises
 * OnTotalInitialized. BeginPlay then starts the rotation, and StartPlay starts the music and marks
 * the track started. The press, release and hold handlers try to flip onto the next tile, advance
 * the tile states ahead, show effects and count consecutive missed taps. A per-frame over-rotation
 * check raises OnFail, the finish event raises OnComplete, and either one removes that check.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;
using static ScoreCountController;

public class TrackPlayController : MonoBehaviour
{
	/// <summary>
	/// When true, and AutomaticPlayController is assigned, BeginPlay also starts automatic play.
	/// </summary>
	public bool AutomaticPlay;
	public FireAndIceController FireAndIce;
	public LevelInitializer LevelInitializer;
	public TrackController Track;
	public TrackMusicPlayer TrackMusicPlayer;
	public TrackStartAudioPlayController StartAudioPlayer;
	public TrackTileGuideCircleController GuideCircle;
	public FireAndIceAutomaticPlay AutomaticPlayController;
	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened instance.
	/// </summary>
	public static TrackPlayController i;

	/// <summary>
	/// Set by the track and music load callbacks in Init; each callback checks both flags, so
	/// OnTotalInitialized fires from whichever finishes second.
	/// </summary>
	[NonSerialized] 
	public bool TrackLoaded;
	[NonSerialized] 
	public bool MusicLoaded;

	/// <summary>
	/// Every event defaults to an empty lambda so it can be invoked without a null check;
	/// subscribers add handlers with +=.
	/// </summary>
	public System.Action OnTrackInitialized = () => {};
	public System.Action OnMusicInitialized = () => {};
	public System.Action OnTotalInitialized = () => {};
	public System.Action OnStarted = () => {};
	public System.Action OnPlayed = () => {};
	public System.Action<ScoreType> OnAddScore = (ScoreType ScoreType) => {};
	public System.Action OnFail = () => {};
	public System.Action OnComplete = () => {};


	public GameObject[] objsInitEffect;
	public ParticleSystem bgEffect;

	/// <summary>
	/// Guards the one-time activation of objsInitEffect on the first successful flip that has
	/// bgEffect assigned.
	/// </summary>
	[NonSerialized]
	public bool isInitializedEffect = false;
	/// <summary>
	/// Set in Init to the FootprintTime of the last tile; stays 1 until the track initializes.
	/// </summary>
	[NonSerialized]
	public float Duration = 1;

	[SerializeField] private GameplayController gameplayController;
	[SerializeField] private GameObject objBackGround;
	[SerializeField] public GameObject grab;
	public CameraFollower cameraFollower;

	public GameObject blueEff;
	public GameObject comboEff;
	public GameObject finishEffect;
	public GameObject greenEffect;
	public GameObject purleEffect;
	public GameObject redEffect;
	public GameObject scaleDown;
	public TutorialSceneController tutorialSceneController;

	private void Awake()
	{
		i = this;
	}

    private Coroutine coroutine;
    /// <summary>
    /// Seek is the index of the tile play starts from and must be a valid index into Track.Tiles.
    /// </summary>
    public void Init(int Seek)
	{
		
		// Must run first, because Track is read from LevelInitializer right after.
		LevelInitializer.Init();

		Track = LevelInitializer.Track;

		if (gameplayController && Track)
		{
			// Places the start count 2 units left of the seek tile; for example, a tile at x = 10
			// puts the count at x = 8.
			gameplayController.StartCount.xNewCountPos = Track.Tiles[Seek].transform.position.x - 2f;
		}
		else if (tutorialSceneController)
		{
			tutorialSceneController.startCountController.xNewCountPos = Track.Tiles[Seek].transform.position.x - 2f;
		}
		
		
		
		// Captured by the handler below so its body runs once, even if it is invoked both here and
		// later by the track.
		bool TrackInitialized = false;
		if (Track != null)
		{
			// Binds FireAndIce to the seek tile, stores the last tile's FootprintTime as Duration,
			// prepares the start audio and marks the track loaded.
			Track.OnInitialized += () =>
                                   {
                                       if (TrackInitialized == true)
                                       {
                                           return;
                                       }
	
                                       TrackInitialized = true;
	
                                       FireAndIce.Tile = Track.Tiles[Track.Seek];
                                       FireAndIce.Init();
	
                                       Duration = Track.Tiles[Track.Tiles.Length - 1].FootprintTime;
	
                                       StartAudioPlayer.Init();
                                       
                                       OnTrackInitialized();

                                       TrackLoaded = true;
                                       if (TrackLoaded && MusicLoaded)
                                       {
	                                       OnTotalInitialized();
                                       }
	                                   
	
                                   };


			// If the track had already initialized before this subscription, the handler is run
			// now so the event is not missed.
			if (Track.Initialized == true)
			{
				Track.OnInitialized();
			}
		}
		else
		{
			// Without a track nothing else is wired: no music load, no over-rotation check and no
			// completion handler.
			return;
		}

		// Runs after the subscription above so the handler is registered before the track can
		// raise OnInitialized.
		Track.Init(Seek);


		// Mirrors the track callback, so the two loads can finish in either order.
		TrackMusicPlayer.OnMusicDataLoaded.AddListener(
				()=>
				{
					OnMusicInitialized();

					MusicLoaded = true;
					if (TrackLoaded && MusicLoaded)
					{
						OnTotalInitialized();
					}
				});
		TrackMusicPlayer.Init();

		// A BlankBehaviour added to this object whose onUpdate listener runs the over-rotation
		// check each frame; destroying the component stops the check.
		OverScrollAction = gameObject.AddComponent<BlankBehaviour>();
		OverScrollAction.events.onUpdate.AddListener(() =>
		                                             {
			                                             // The negated FuncMath.laydau(TorqueSpeed)
			                                             // multiplied by RotateAngle falling below -180
			                                             // counts as turning too far without a flip.
			                                             if (-FuncMath.laydau(FireAndIce.TorqueSpeed) * FireAndIce.RotateAngle < -180.0f)
			                                             {
				                                             
				                                             // With ImmortalStart set, at the first tile and
				                                             // before StartPlay sets isStarted, the angle is
				                                             // shifted back by 360 scaled by
				                                             // FuncMath.laydau(TorqueSpeed) instead of failing.
				                                             if(Track.ImmortalStart> 0 && Track.Seek <=0 && Track.isStarted == false)
				                                             {
					                                            FireAndIce.RotateAngle -= FuncMath.laydau(FireAndIce.TorqueSpeed) * 360.0f;
				                                             }
				                                             else
				                                             {
					                                             // Otherwise failure counts only after the start
					                                             // count completes; before that nothing happens and
					                                             // the check repeats next frame.
					                                             if (FireAndIce.StartCountController.StartCountComplete == true)
					                                             {
						                                             OnFail();
						                                             Destroy(OverScrollAction);
					                                             }
				                                             }
				                                             
		                                             }
	                                             });

		// Removing the over-rotation check here keeps a fail from being raised after completion.
		FireAndIce.onFinishTrack.AddListener(() =>
		                                     {
			                                     OnComplete();
			                                     Destroy(OverScrollAction);
		                                     });


		// Records the camera's resting z before any pre-subbeat zoom; FlipFireAndIceDown tweens
		// back to it.
		if (cameraFollower)
		{
			cameraOriginZ = cameraFollower.gameObject.transform.position.z;
		}
		if (cameraFollower)
		{
			cameraFollower.gameObject.transform.DORotate(new Vector3(0, 0, 0), 0.15f);
		}

		// Unity defers Destroy to the end of the frame, so childCount stays fixed and the index
		// loop visits every child.
		if (scaleDown)
		{
			for (int i = 0; i < scaleDown.transform.childCount; i++)
			{
				Destroy(scaleDown.transform.GetChild(i).gameObject);
			}
		}
		
	}

	/// <summary>
	/// Sets Time.timeScale to 0 while the rotation, automatic play and start count begin. The
	/// FuncGO.JumpFrame callback, called with 5, restores the scale to 1, records TrackBeginTime,
	/// sets isBegan, starts the start-audio loop and raises OnStarted.
	/// </summary>
	public void BeginPlay()
	{
		if(Time.timeScale > 0)
			Time.timeScale = 0;

		if (FireAndIce)
		{
			FireAndIce.StartRotate();
		}

		Track.enabled = true;

		if (AutomaticPlay == true && AutomaticPlayController != null)
		{
			AutomaticPlayController.StartPlay();
		}

		StartCoroutine(FuncGO.JumpFrame(() =>
		                {
			                Time.timeScale = 1;
			                Track.TrackBeginTime = Time.time;
			                Track.isBegan = true;
			                StartAudioPlayer.Play();
			                OnStarted();
		                }, 5));

		if (FireAndIce)
		{
			// Runs at once, before the JumpFrame callback has restored the time scale.
			FireAndIce.StartCountController.BeginGame();
		}
	}

	/// <summary>
	/// The same offset goes to the music player and to the start count so both begin at the same
	/// position in the song.
	/// </summary>
	public void StartPlay(float offset)
	{
		if (Track.FirstTileAudio != null)
		{
			TrackMusicPlayer.BackgroundAudioSource.PlayOneShot(Track.FirstTileAudio);
		}

		Debug.Log("Startplay " + offset);
		TrackMusicPlayer.Play(offset);
		FireAndIce.StartCountController.StartGame(offset);

		Track.TrackStartTime = Time.time;
		// Once isStarted is set, the immortal-start wrap in the over-rotation check no longer
		// applies.
		Track.isStarted = true;

		// Destroys the start-audio component, which ends its note loop.
		StartAudioPlayer.Stop();

		OnPlayed();
	}



	/// <summary>
	/// Moves obj toward its starting position plus target on z. t grows by 0.005 per fixed step, so
	/// the loop ends after about 200 steps; each step lerps from the current position, so the
	/// approach speeds up.
	/// </summary>
	IEnumerator ScaleTo(GameObject obj, float target, float duration)
	{
		float t = 0.0f;

		Vector3 targetPos = obj.transform.position + new Vector3(0, 0, target);

		while (true)
		{
			yield return new WaitForFixedUpdate();

			t += 0.005f;

			if (t >= 1.0f)
			{
				break;
			}

			obj.transform.position = Vector3.Lerp(obj.transform.position, targetPos, t);
		}
	}

	/// <summary>
	/// Total camera tilt and zoom spread across the taps of a pre-subbeat sequence.
	/// </summary>
	[SerializeField] private float maxRotate = 20;
	[SerializeField] private float maxZoom = 1.5f;
	private BlankBehaviour OverScrollAction;
	/// <summary>
	/// Consecutive taps that did not flip; reset on a flip or when the rotation measure goes
	/// negative.
	/// </summary>
	private int MissTap;
	public float cameraOriginZ = -8.65f;
	/// <summary>
	/// Press handler that returns whether a flip or clap happened. It gives camera feedback for
	/// pre-subbeats, picks one of three tap outcomes, advances the tile states ahead, plays the
	/// flip effects and updates the miss count.
	/// </summary>
	public bool FlipFireAndIceDown()
	{
		bool Missed = false;
		
		if (!FireAndIce.Flipable) return false;

		bool Flipped = false;

		// Null on the last tile, which skips every flip branch while the tile-state updates below
		// still run.
		TileController NextTile = FireAndIce.Tile.Index >= FireAndIce.Tile.Track.Tiles.Length - 1 ? null : FireAndIce.Tile.Track.Tiles[FireAndIce.Tile.Index + 1];

		if (NextTile != null)
		{
			

			

			// Camera feedback applies when the current tile or the next one carries pre-subbeats.
			if (FireAndIce.Tile.PreSubbeat > 0 || FireAndIce.Tile.getTile(1).PreSubbeat>0)
			{
				
				float delta = 0.5f;
				float angleDelta = 5f;

				

				if (FireAndIce.Tile.PreSubbeat == 0)
				{
					// With PreSubbeat = 1 the whole zoom and tilt go in this one step.
					delta = maxZoom / Mathf.Max(1, FireAndIce.Tile.getTile(1).PreSubbeat - 1);
					angleDelta = maxRotate / Mathf.Max(1, FireAndIce.Tile.getTile(1).PreSubbeat - 1);
				}
				else
				{
					// For example, with PreSubbeat 4 each step is 1.5 / 3 = 0.5 zoom and 20 / 3 ≈
					// 6.67 degrees of tilt.
					delta = maxZoom / (FireAndIce.Tile.PreSubbeat - 1);
					angleDelta = maxRotate / (FireAndIce.Tile.PreSubbeat - 1);
				}
				
				
				// presubbeatPressed counts taps on this tile. With PreSubbeat 4, taps 1 and 2 zoom
				// and tilt, and tap 3 reaches 3 and returns the camera to cameraOriginZ with no
				// rotation.
				FireAndIce.Tile.presubbeatPressed++;
				if (FireAndIce.Tile.presubbeatPressed >= FireAndIce.Tile.PreSubbeat - 1 && FireAndIce.Tile.PreSubbeat != 0)
				{

					cameraFollower.gameObject.transform.DOMoveZ(cameraOriginZ, 0.1f);
					cameraFollower.gameObject.transform.DORotate(new Vector3(0, 0, 0), 0.5f);
				}
				else
				{
					// Moves by 2 × delta and then back by delta, for a net delta per tap; with
					// delta 0.5 that is +1 then −0.5.
					cameraFollower.gameObject.transform.DOMoveZ(delta * 2, 0.05f).SetRelative(true).OnComplete(
						() => { cameraFollower.gameObject.transform.DOMoveZ(-delta, 0.05f).SetRelative(true); });

					// In either branch the camera tilts by angleDelta relative to its current
					// rotation.
					if (FireAndIce.Tile.getTile(1).PreSubbeat > 0 || FireAndIce.Tile.presubbeatPressed % 2 == 1)
					{
						Debug.Log("PreSubbeat1");
						cameraFollower.gameObject.transform.DORotate(new Vector3(0, 0, angleDelta), 0.05f)
						              .SetRelative(true);
					}
					else
					{
						Debug.Log("PreSubbeat2");
						cameraFollower.gameObject.transform.DORotate(new Vector3(0, 0, angleDelta), 0.05f)
						              .SetRelative(true);
					}
				}

			}

			

			// A pending pre-subbeat with Subbeat left is consumed with a clap and no move.
			// Remaining subbeats or heartbeat dots also clap in place. Only a TouchDown next tile
			// is actually flipped onto.
			if (FireAndIce.Tile.PreSubbeat > 0 && FireAndIce.Tile.PreSubbeatTransform != null &&
			    FireAndIce.Tile.PreSubbeatTransform.Subbeat > 0)
			{
				FireAndIce.Tile.ActivePreSubbeat(true);
				FireAndIce.Clap();
				Flipped = true;
			}
			else if (FireAndIce.Tile.Subbeats.Count > 0 ||
			         (FireAndIce.Tile.HeartBeatTransform != null
			          && FireAndIce.Tile.HeartBeatTransform.Dots.Count - 1 > FireAndIce.Tile.HeartBeatJump))
			{
				FireAndIce.Tile.ActiveSubbeat();
				FireAndIce.Tile.ActiveHeartBeat();
				FireAndIce.Clap();
				Flipped = true;
			}
			else if (NextTile.TouchDown)
			{
				// Missed is set by Flip through ref and later passed to TileFootPrint.
				FireAndIce.Tile.ActivePreSubbeat(true);
				FireAndIce.Tile.ActiveHeartBeat();

				if (FireAndIce.Flip(ref Missed))
				{
					FireAndIce.Clap();
					Flipped = true;
				}

				FireAndIce.SetEnd(FireAndIce.Tile, -1);
				FireAndIce.Tile.ActiveSubbeat();
				FireAndIce.Tile.ActiveHeartBeat();
				// The pre-subbeat is reactivated only when the flip failed.
				FireAndIce.Tile.ActivePreSubbeat(!Flipped);
			}
		}


		// The tile states advance only when no pre-subbeat remains. When PreSubbeat is 0, the
		// short-circuit skips reading PreSubbeatTransform.
		if (FireAndIce.Tile.PreSubbeat == 0 || FireAndIce.Tile.PreSubbeatTransform.Subbeat <= 0)
		{
			// Only tiles past the seek tile get a footprint.
			if (FireAndIce.Tile.Index > Track.Seek)
			{
				FireAndIce.Tile.TileFootPrint(Missed);
			}

			// getTile takes an offset from the current tile, as getTile(1) serves as the next tile
			// here. With BeginTile 3 and InitTile 2, the tile 4 ahead gets TileInitBegin, the tile
			// 2 ahead gets TileBegin, and the next tile gets TilePrepair.
			TileController InitBeginedTile = FireAndIce.Tile.getTile(Track.BeginTile + Track.InitTile - 1);

			if (InitBeginedTile != null)
			{
				InitBeginedTile.TileInitBegin(true);
			}

			TileController BeginedTile = FireAndIce.Tile.getTile(Track.BeginTile - 1);

			if (BeginedTile != null)
			{
				BeginedTile.TileBegin(true);
			}

			TileController PrepairedTile = FireAndIce.Tile.getTile(1);

			if (PrepairedTile != null)
			{
				PrepairedTile.TilePrepair();
			}

			if (Flipped == true)
			{
				
				// Effects play only when bgEffect is assigned; this path spawns a new copy under
				// objBackGround, while the hold paths play the existing one.
				if(bgEffect)
				{
					if (gameplayController)
					{
						gameplayController.SpectrumLive.View.SetSpectrumViaBeat();
					}
					Instantiate(bgEffect, objBackGround.transform);

					FireAndIce.Tile.transform.DOPunchScale(new Vector3(0.15f, -0.3f, 1.0f), 0.15f, 3, 0.1f);
					if (grab)
					{
						ShowEffectTap(grab);
						
					}
					if (isInitializedEffect == false)
					{
						foreach (GameObject obj in objsInitEffect)
						{
							obj.SetActive(true);
						}

						isInitializedEffect = true;
					}
				}
				// && binds tighter than ||, so this is true when there is no pre-subbeat or its
				// Subbeat is 0. WaitForJump then keeps flipping while the button is held.
				if (FireAndIce.Tile.PreSubbeat == 0 || FireAndIce.Tile.PreSubbeat > 0 && FireAndIce.Tile.PreSubbeatTransform && FireAndIce.Tile.PreSubbeatTransform.Subbeat == 0)
				{
					StartCoroutine(WaitForJump());
				}
			}
		}

		

		if (Flipped)
		{
			MissTap = 0;
		}
		else
		{
			MissTap++;
		}

		// A negative rotation measure clears the streak, so only misses while still turning count.
		if (-FuncMath.laydau(FireAndIce.TorqueSpeed) * FireAndIce.RotateAngle < 0.0f)
		{
			MissTap = 0;
		}

		// Whatever the state of NextTile, OnMissTap receives the running count on tiles without
		// pre-subbeats.
		if (MissTap >= 1 && FireAndIce.Tile.PreSubbeat <= 0)
		{
			if (NextTile != null && NextTile.TouchDown == false)
			{
				OnMissTap(MissTap);
			}
			else
			{
				OnMissTap(MissTap);
			}
		}

		



		
		return Flipped;
	}

	public System.Action<int> OnMissTap = (int count) =>
	                                      {

	                                      };

	/// <summary>
	/// Chooses a prefab by tile type. Later checks override earlier ones, so a tile with PreSubbeat
	/// &gt; 0 always gets comboEff. A Normal tile with TouchDown and no other match leaves prefab
	/// null. The effect is created at grab.
	/// </summary>
	void ShowEffectTap(GameObject tap)
	{
		
		
		Debug.Log("show effect");
		GameObject prefab = null;
		if (FireAndIce.Tile.SpriteType == TileController.TileType.Normal &&
		    FireAndIce.Tile.TouchDown == false)
		{
			prefab = greenEffect;
		}

		if (FireAndIce.Tile.SpriteType == TileController.TileType.Jump)
		{
			prefab = purleEffect;
		}
		
		if (FireAndIce.Tile.SpriteType == TileController.TileType.Down)
		{
			prefab = redEffect;
		}
		
		if (FireAndIce.Tile.SpriteType == TileController.TileType.Up)
		{
			prefab = blueEff;
		}

		if (FireAndIce.Tile.SpriteType == TileController.TileType.EndTile)
		{
			prefab = finishEffect;
		}

		if (FireAndIce.Tile.PreSubbeat > 0)
		{
			prefab = comboEff;
		}
		
		
		FireAndIce.Tile.CreateEffect(0f, 0f, grab,prefab);
	}
	
	/// <summary>
	/// Waits waitTime in real seconds, so it also runs while the time scale is 0. Then, if the
	/// current tile's pre-subbeat Subbeat equals count − 1, it pauses the tutorial, shows the tap
	/// guide and disables the start count's go.
	/// </summary>
	IEnumerator StartDelayPause(float waitTime,int count)
	{
		yield return new WaitForSecondsRealtime(waitTime);
		if (FireAndIce.Tile.PreSubbeatTransform.Subbeat == 0)
		{
			yield break;
		}

		Debug.Log("call pause" + FireAndIce.Tile.PreSubbeatTransform.Subbeat);
		if (FireAndIce.Tile && FireAndIce.Tile.PreSubbeat > 0 &&
		    FireAndIce.Tile.PreSubbeatTransform.Subbeat == count -1)
		{
			Debug.Log("pasue");	
			tutorialSceneController.Pause();
			tutorialSceneController.HoldGuide.ShowTap();
			tutorialSceneController.startCountController.DisableGo();
		}
	}

	/// <summary>
	/// Runs 0.01 real seconds later and acts only if the mouse button is still down. It repeats the
	/// CheckJump steps, and after a successful flip with no pre-subbeat left it starts itself
	/// again, so holding chains flips until one fails or the button is released.
	/// </summary>
	IEnumerator WaitForJump()
	{
		
		yield return new WaitForSecondsRealtime(0.01f);
		if (Input.GetMouseButton(0))
		{
			Debug.Log("jmp1");
			TileController NextTile = FireAndIce.Tile.Index >= FireAndIce.Tile.Track.Tiles.Length - 1 ? null : FireAndIce.Tile.Track.Tiles[FireAndIce.Tile.Index + 1];
			FireAndIce.Tile.ActivePreSubbeat(true);
			FireAndIce.Tile.ActiveHeartBeat();

			bool Flipped = FireAndIce.Flip();

			if (Flipped)
			{
				FireAndIce.Clap();
			}

			Debug.Log("RightTap jump:" + Flipped);
			FireAndIce.SetEnd(FireAndIce.Tile, -1);
			FireAndIce.Tile.ActiveSubbeat();
			FireAndIce.Tile.ActiveHeartBeat();
			FireAndIce.Tile.ActivePreSubbeat(!Flipped);
			
			if (FireAndIce.Tile.PreSubbeat == 0 || FireAndIce.Tile.PreSubbeatTransform.Subbeat <= 0)
			{
				if (FireAndIce.Tile.Index > Track.Seek)
				{
					FireAndIce.Tile.TileFootPrint();
				}

				TileController InitBeginedTile = FireAndIce.Tile.getTile(Track.BeginTile + Track.InitTile - 1);

				if (InitBeginedTile != null)
				{
					InitBeginedTile.TileInitBegin(true);
				}

				TileController BeginedTile = FireAndIce.Tile.getTile(Track.BeginTile - 1);

				if (BeginedTile != null)
				{
					BeginedTile.TileBegin(true);
				}

				TileController PrepairedTile = FireAndIce.Tile.getTile(1);

				if (PrepairedTile != null)
				{
					PrepairedTile.TilePrepair();
				}

				if (Flipped == true)
				{
					if (bgEffect)
					{
						bgEffect.Play();

						// Clears any tilt left from pre-subbeat taps.
						cameraFollower.gameObject.transform.DORotate(new Vector3(0, 0, 0), 0.05f);

						FireAndIce.Tile.transform.DOPunchScale(new Vector3(-0.3f, 0.15f, 1.0f), 0.15f, 3, 0.1f);
						Debug.Log("jmp2");
						if (grab)
						{
							ShowEffectTap(grab);
						}

						if (isInitializedEffect == false)
						{
							foreach (GameObject obj in objsInitEffect)
							{
								obj.SetActive(true);
							}

							isInitializedEffect = true;
						}
					}

					StartCoroutine(WaitForJump());
				}
			}

			

			Debug.Log("pass");


			if (Flipped)
			{
				MissTap = 0;
			}
			else
			{
				MissTap++;
			}

			if (-FuncMath.laydau(FireAndIce.TorqueSpeed) * FireAndIce.RotateAngle < 0.0f)
			{
				MissTap = 0;
			}

		     


		

			if (MissTap >= 1 && FireAndIce.Tile.PreSubbeat <= 0)
			{
				if (NextTile != null && NextTile.TouchDown == false)
				{
					OnMissTap(MissTap);
				}
				else
				{
					OnMissTap(MissTap);
				}
			}
			
		}
	}
	/// <summary>
	/// Polling variant of the hold flip. It works only while the button is down and the pair can
	/// flip, does the same tile updates, effects and miss counting as WaitForJump, and does not
	/// chain.
	/// </summary>
	public void CheckJump()
	{

		if(Input.GetMouseButton(0))
		{
			if (!FireAndIce.Flipable) return;
			TileController NextTile = FireAndIce.Tile.Index >= FireAndIce.Tile.Track.Tiles.Length - 1 ? null : FireAndIce.Tile.Track.Tiles[FireAndIce.Tile.Index + 1];
			
			FireAndIce.Tile.ActivePreSubbeat(true);
			FireAndIce.Tile.ActiveHeartBeat();

			bool Flipped = FireAndIce.Flip();

			if (Flipped)
			{
				FireAndIce.Clap();
			}

			FireAndIce.SetEnd(FireAndIce.Tile, -1);
			FireAndIce.Tile.ActiveSubbeat();
			FireAndIce.Tile.ActiveHeartBeat();
			FireAndIce.Tile.ActivePreSubbeat(!Flipped);

			



			if (FireAndIce.Tile.PreSubbeat == 0 || FireAndIce.Tile.PreSubbeatTransform.Subbeat <= 0)
			{
				if (FireAndIce.Tile.Index > Track.Seek)
				{
					FireAndIce.Tile.TileFootPrint();
				}

				TileController InitBeginedTile = FireAndIce.Tile.getTile(Track.BeginTile + Track.InitTile - 1);

				if (InitBeginedTile != null)
				{
					InitBeginedTile.TileInitBegin(true);
				}

				TileController BeginedTile = FireAndIce.Tile.getTile(Track.BeginTile - 1);

				if (BeginedTile != null)
				{
					BeginedTile.TileBegin(true);
				}

				TileController PrepairedTile = FireAndIce.Tile.getTile(1);

				if (PrepairedTile != null)
				{
					PrepairedTile.TilePrepair();
				}

				if (Flipped == true)
				{
					if (bgEffect)
					{
						bgEffect.Play();

						FireAndIce.Tile.transform.DOPunchScale(new Vector3(-0.3f, 0.15f, 1.0f), 0.15f, 3, 0.1f);
						if (grab)
						{
							ShowEffectTap(grab);
						}

						if (isInitializedEffect == false)
						{
							foreach (GameObject obj in objsInitEffect)
							{
								obj.SetActive(true);
							}

							isInitializedEffect = true;
						}
					}
				}
			}

			

			Debug.Log("pass");


			if (Flipped)
			{
				MissTap = 0;
			}
			else
			{
				MissTap++;
			}

			if (-FuncMath.laydau(FireAndIce.TorqueSpeed) * FireAndIce.RotateAngle < 0.0f)
			{
				MissTap = 0;
			}

		

			if (MissTap >= 1 && FireAndIce.Tile.PreSubbeat <= 0)
			{
				if (NextTile != null && NextTile.TouchDown == false)
				{
					OnMissTap(MissTap);
				}
				else
				{
					OnMissTap(MissTap);
				}
			}

			
			
		}
		
	}
	
	
	/// <summary>
	/// Release handler that acts only when the next tile is not TouchDown. Only a success resets
	/// MissTap and shows the tap effect; a failed release does not add a miss.
	/// </summary>
	public bool FlipFireAndIceUp()
	{
		if (!FireAndIce.Flipable) return false;

		bool Flipped = false;

		TileController NextTile = FireAndIce.Tile.Index >= FireAndIce.Tile.Track.Tiles.Length - 1 ? null : FireAndIce.Tile.Track.Tiles[FireAndIce.Tile.Index + 1];

		if (NextTile != null && NextTile.TouchDown == false)
		{
			// Case where the next tile's pre-subbeats are untouched (Subbeat equals PreSubbeat).
			// tile keeps the tile held before the flip, and the state updates run only if the flip
			// succeeds.
			if (NextTile.PreSubbeat > 0 && NextTile.PreSubbeatTransform != null && NextTile.PreSubbeatTransform.Subbeat == NextTile.PreSubbeat)
			{
				TileController tile = FireAndIce.Tile;
				if (FireAndIce.Flip())
				{
					FireAndIce.Clap();
					Flipped = true;
					tile.ActivePreSubbeat(true);
					tile.ActiveHeartBeat();
					FireAndIce.SetEnd(FireAndIce.Tile, -1);
					FireAndIce.Tile.ActiveSubbeat();
					FireAndIce.Tile.ActiveHeartBeat();
					FireAndIce.Tile.ActivePreSubbeat(false);
				}
				
			}
			else if (NextTile.PreSubbeat == 0 &&
			         (FireAndIce.Tile.TileState == TileController.State.Footprint ||
			          FireAndIce.Tile.Index <= FireAndIce.Tile.Track.Seek))
			{
				// A normal next tile is flipped to only once the current tile has a footprint or
				// is at or before the seek tile.
				FireAndIce.Tile.ActivePreSubbeat(true);
				FireAndIce.Tile.ActiveHeartBeat();

				if (FireAndIce.Flip())
				{
					FireAndIce.Clap();
					Flipped = true;
				}

				FireAndIce.SetEnd(FireAndIce.Tile, -1);
				FireAndIce.Tile.ActiveSubbeat();
				FireAndIce.Tile.ActiveHeartBeat();
				FireAndIce.Tile.ActivePreSubbeat(!Flipped);
			}
			else if (FireAndIce.Tile.SpriteType == TileController.TileType.Jump)
			{
				// Jump tiles flip on release without the footprint requirement.
				FireAndIce.Tile.ActivePreSubbeat(true);
				FireAndIce.Tile.ActiveHeartBeat();

				if (FireAndIce.Flip())
				{
					FireAndIce.Clap();
					Flipped = true;
				}

				FireAndIce.SetEnd(FireAndIce.Tile, -1);
				FireAndIce.Tile.ActiveSubbeat();
				FireAndIce.Tile.ActiveHeartBeat();
				FireAndIce.Tile.ActivePreSubbeat(!Flipped);
			}
		}

		

		if (FireAndIce.Tile.PreSubbeat == 0 || FireAndIce.Tile.PreSubbeatTransform.Subbeat <= 0)
		{
			if (FireAndIce.Tile.Index > Track.Seek)
			{
				FireAndIce.Tile.TileFootPrint();
			}

			TileController InitBeginedTile = FireAndIce.Tile.getTile(Track.BeginTile + Track.InitTile - 1);

			if (InitBeginedTile != null)
			{
				InitBeginedTile.TileInitBegin(true);
			}

			TileController BeginedTile = FireAndIce.Tile.getTile(Track.BeginTile - 1);

			if (BeginedTile != null)
			{
				BeginedTile.TileBegin(true);
			}

			TileController PrepairedTile = FireAndIce.Tile.getTile(1);

			if (PrepairedTile != null)
			{
				PrepairedTile.TilePrepair();
			}
		}

		if (Flipped)
		{
			Debug.Log("right tap up");
			ShowEffectTap(grab);
			MissTap = 0;
			
			return true;
		}


		
		return false;
	}


	/// <summary>
	/// Forwards the score type to OnAddScore subscribers.
	/// </summary>
	public void AddScore(ScoreType ScoreType)
	{
		OnAddScore(ScoreType);
	}
}
