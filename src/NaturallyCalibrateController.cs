/*
 * Runs the calibration scene. It instantiates a hidden TrackPlayController prefab and plays the
 * clone, and on failure or completion destroys it and starts a fresh one, so a track keeps
 * looping. The static i points to the live instance for other scripts, and OnAwaked lets the
 * previous scene run code once, when this scene starts. BackButton leaves the scene once, going to
 * the screen named in LastScreen or by default to album selection.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
 
public class NaturallyCalibrateController : MonoBehaviour {
    public TrackPlayController PlayControllerPrefab;
    public SelectAlbumCoverAllController CoverAll;
    public float CompletedDelay = 3;
    public static NaturallyCalibrateController i;
    public static System.Action OnAwaked = () => { };
    public static string LastScreen = null;
 
    private TrackPlayController PlayController;
    private bool ClosedScene = false;
 
 
    private void Awake() {
        i = this;
        // The prefab stays inactive in the scene as a template, and each clone is activated on its
        // own.
        PlayControllerPrefab.gameObject.SetActive(false);
        Play();
    }
 
    private void Start() {
        OnAwaked();
        OnAwaked = () => { };
    }
 
    public void Play() {
        // Stopping the pending fail or complete delays keeps an old run from destroying the new
        // track or starting a second loop.
        StopAllCoroutines();
        if (PlayController != null) {
            Destroy(PlayController.gameObject);
        }
 
        System.Action GenerateTrackAction = () => { };
        // The action calls itself through the captured variable, so either outcome starts a new
        // track, with no limit.
        GenerateTrackAction = () => {
            GenerateTrack(() => {
                GenerateTrackAction();
            }, () => {
                GenerateTrackAction();
            });
        };
 
        GenerateTrackAction();
    }
 
    private void GenerateTrack(System.Action onFail, System.Action onComplete) {
        PlayController = Instantiate(PlayControllerPrefab, null, false);
        PlayController.FireAndIce.isClap = false;
        PlayController.gameObject.SetActive(true);
        // Puts the clone at the prefab's position in the root hierarchy order.
        PlayController.transform.SetSiblingIndex(PlayControllerPrefab.transform.GetSiblingIndex());
        PlayController.Init(0);
        PlayController.OnTotalInitialized += () => {
            PlayController.OnStarted += () => {
                // With an immortal lead-in at the start, play begins only when the player reaches
                // tile Seek+ImmortalStart, using a start time aligned to the track's cycle.
                if (PlayController.Track.ImmortalStart > 0 && PlayController.Track.Seek <= 0) {
                    int trackingIndex = PlayController.Track.Seek + PlayController.Track.ImmortalStart;
                    PlayController.Track.Tiles[trackingIndex].Event.OnFootPrint.AddListener(() => {
                        float duration = PlayController.Track.CycleDuration;
                        // Time since TrackBeginTime is wrapped into the cycle and then taken
                        // relative to the nearest cycle boundary, giving a value from -duration/2
                        // to just under duration/2. E.g. with duration 2, 4.7 elapsed gives 0.7,
                        // and 5.6 gives 1.6 and then -0.4.
                        float time = (Time.time - PlayController.Track.TrackBeginTime) % duration;
                        if (time >= duration / 2) {
                            time -= duration;
                        }
                        PlayController.StartPlay(time);
                    });
                } else {
                    PlayController.StartPlay(0);
                }
            };
            PlayController.BeginPlay();
        };
        PlayController.OnFail += () => {
            // A failure waits a delay of 1 before restarting, and a completion waits
            // CompletedDelay.
            StartCoroutine(FuncGO.delayCoroutine(() => {
                Destroy(PlayController.gameObject);
                onFail();
            }, 1));
        };
        PlayController.OnComplete += () => {
            StartCoroutine(FuncGO.delayCoroutine(() => {
                Destroy(PlayController.gameObject);
                onComplete();
            }, CompletedDelay));
        };
    }
 
    public void TapClap() {
        if (PlayController != null && PlayController.FireAndIce != null) {
            PlayController.FireAndIce.PlayClapSound();
        }
    }
 
    public void BackButton() {
        // Later presses return here, so only one scene change is started.
        if (ClosedScene) {
            return;
        }
        ClosedScene = true;

        if (LastScreen != null && LastScreen.Length > 0) {
            switch (LastScreen) {
                case "Setting":
                    // The cover animation starts at once, and the scene switch follows after a 0.4
                    // delay.
                    StartCoroutine(FuncGO.delayCoroutine(() => {
                        CoverAll.SetBackground(SettingController.GetBackgroundImage());
                        CoverAll.AnimOut();
                    }, 0));
                    StartCoroutine(FuncGO.delayCoroutine(() => {
                        SceneSwitch.Setting();
                    }, 0.4f));
                    break;
                case "Select Song":
                    // The album is read now from the static AlbumID and captured, so this cover
                    // and the next scene's cover get the same background.
                    DanceTree.Album Album = SongList.danceTree.Albums[SelectSongController.AlbumID];
                    StartCoroutine(FuncGO.delayCoroutine(() => {
                        CoverAll.SetBackground(Album.GetBackground());
                        CoverAll.AnimOut();
                    }, 0));
                    StartCoroutine(FuncGO.delayCoroutine(() => {
                        SelectSongController.OnAwaked = () => {
                            SelectSongController.i.CoverAll.SetBackground(Album.GetBackground());
                        };
                        SceneSwitch.SelectSong((float process) => {
                        }, (AsyncOperation async) => {
                            async.allowSceneActivation = true;
                        }, 0);
                    }, 0.4f));
                    break;
                default:
                    // Any other name is loaded directly as a scene, with no cover animation.
                    SceneManager.LoadScene(LastScreen);
                    break;
            }

            return;
        }
        // With no LastScreen, album selection is loaded and shown once its controller wakes;
        // activation is allowed as soon as the callback gets the load operation.
        SelectAlbumController.OnAwaked = () => {
            SelectAlbumController.i.Show();
        };
        SceneSwitch.SelectAlbum((float loadingAmount) => {
        }, (AsyncOperation async) => {
            async.allowSceneActivation = true;
        }, 0.5f);
    }
}
