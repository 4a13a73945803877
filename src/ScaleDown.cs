/*
 * Turns the finished track into an overview. It levels the camera and raises every tile's image
 * into the UI sorting layer. Then it scales the track so its horizontal span fits a fixed width
 * and moves the camera to match.
 */
using UnityEngine;
using DG.Tweening;
public class ScaleDown : MonoBehaviour
{
    public Sprite sprObj;
    public TrackPlayController trackPlayController;
    public CameraFollower cameraFollower;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void ShowMap(){
        if(cameraFollower){
            cameraFollower.transform.DORotate(new Vector3(0,0,0),0.2f);
        }
        
        // Both extremes start at the origin, so min only moves for tiles left of x = 0 and max
        // only for tiles right of it.
        Vector3 max = Vector3.zero;
        Vector3 min = Vector3.zero;
        for(int i = 0;i<trackPlayController.Track.Tiles.Length;i++){
            if(trackPlayController.Track.Tiles[i].transform.position.x < min.x){
                min = trackPlayController.Track.Tiles[i].transform.position;
            }
            if(trackPlayController.Track.Tiles[i].transform.position.x > max.x){
                max = trackPlayController.Track.Tiles[i].transform.position;
            }
            
            // Each tile needs a child at View/Image with a SpriteRenderer and a TileLayerRegister;
            // otherwise this lookup throws.
            var tileImage = trackPlayController.Track.Tiles[i].transform.Find("View/Image").gameObject;
            var imageRenderer = tileImage.GetComponent<SpriteRenderer>();
            imageRenderer.sortingLayerName = "UI";
            imageRenderer.sortingOrder = 101;
            imageRenderer.color =new Color(1f,1f,1f,1f);
            tileImage.GetComponent<TileLayerRegister> ()
				.isDoneGame = true;

            trackPlayController.Track.Tiles[i].gameObject.SetActive(true);
        }
        float distance = max.x - min.x;
        Debug.Log("distance"+distance);
        Debug.Log("sclae:"+ (12.758f/distance));

        // The target scale is 12.758 / span, reached over two seconds; a span of 25.516 gives 0.5.
        trackPlayController.Track.transform.DOScale(12.758f/ (distance),2).OnComplete(()=>{
        });
        // The x offset is span/2 times that scale, which reduces to 6.379 for any nonzero span.
        cameraFollower.FollowCameraOverGame(new Vector3(distance/2*(12.758f/ (distance)),0,0));
        
        Debug.Log("max:" + max + "min:" + min +"avg"+((max + min) /1).ToString("F4"));
       Debug.Log("olspos:"+trackPlayController.FireAndIce.Tile.transform.position.ToString("F4"));
    }
}
