/*
 * Moves the camera each frame and sets the scene's fog by the bouncee's height, until stopFollow
 * freezes it. In fast mode the camera sits at x 0, z -15 and the bouncee's height plus an offset.
 * The fog colour blends with the camera's height. The fog distance is 120 below 150 units, 800 up
 * to 1000, and tweens toward 3200 above that, where both particle systems also switch on once.
 * ResetCameraFollow restores the starting position, angle and fog.
 */
using UnityEngine;
using DG.Tweening;

public class CameraFollow : Singleton<CameraFollow>
{
    [Header("Internal References")]
    [Space]
    public Transform trans;
    public Camera cameraa;
    public GameManager gameManager;
    public Bouncer bouncer; 

    [Header("External References")]
    [Space]
    public Transform bounceeTrans;
    public Transform trampolineTrans;
    public GameObject PSfast;
    public GameObject PSslow;

    [Header("Attributes")]
    [Space]
    public float followSpeed = .3f;
    public float speedMultiplier = 10;
    public float height;

    public bool faster;
    public bool stopFollow;
    public bool lastBoost;
    public bool isShowingParticleSystem;
    public Color initialColor;
    public Color finalColor;
    public Color finalColorFog;

    public float originalFieldOfView;

    public Vector3 cameraDifference;

    // Start is called before the first frame update
    void Start()
    {
        originalFieldOfView = cameraa.fieldOfView;
    }

    // Update is called once per frame
    void Update()
    {
        

        if (stopFollow) { return; }

        if (faster)
        {
            transform.position = new Vector3(0, bounceeTrans.position.y + height, -15);
        }

        // Lerp clamps its factor. At a height of 100 or below the colour is initialColor, at 1100
        // it is halfway, and from 2100 on it is finalColor.
        RenderSettings.fogColor = Color.Lerp(initialColor, finalColor, ((trans.localPosition.y - 100) / 2000f));

        if (bounceeTrans.position.y > 150)
        {
            if(bounceeTrans.position.y < 1000)
            {
                RenderSettings.fogEndDistance = 800;
            }
        }
        else
        {
            RenderSettings.fogEndDistance = 120;
        }

        if (bounceeTrans.position.y > 1000)
        {
            if (!isShowingParticleSystem)
            {
                PSfast.SetActive(true);
                PSslow.SetActive(true);
                isShowingParticleSystem = true;
            }

            DOTween.To(() => RenderSettings.fogEndDistance, t => RenderSettings.fogEndDistance = t, 3200, 3);
        }
    }

    public void ResetCameraFollow()
    {
        faster = false;
        stopFollow = false;
        isShowingParticleSystem = false;
        PSfast.SetActive(false);
        PSslow.SetActive(false);
        trans.localPosition = new Vector3(0, 7.5f, -15);
        trans.localEulerAngles = new Vector3(9.462f, 0, 0);
        RenderSettings.fogEndDistance = 120;
        RenderSettings.fogStartDistance = 20;
    }
}
