/*
 * Drives the level camera: a rig object whose child Camera is panned by drags and tilted near the
 * board edges. SetupBoardSize must run first, after the board tiles exist, and SetCanvasSize must
 * set the drag speed before any drag moves the camera. It places the rig and camera from
 * per-environment high and low anchor transforms and computes the X and Z pan limits and the base
 * pitch and yaw. TranslateCamera handles live drags. StopDrag runs an iTween slide that calls
 * SlideCamera each frame and then TiltBack, which eases the camera back inside the inner margin.
 * In play mode Update makes the rig follow the hero.
 */
using System.Collections.Generic;
using Radiant.Core;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Width, in world units, of the margin inside each pan limit where dragging meets resistance
    /// and the camera tilts.
    /// </summary>
    private const int EDGE_TILES = 2;
    private const float SLIDE_LIMIT = .15f;
    private const float SLIDE_ANIMATION_MAX_TIME = .2F;
    private const float TILT_THRESHOLD = 2f;
    private const float MAX_TILT_ANGLE = 80f;
    private const float MIN_TILT_ANGLE = 10f;
    private const float SIDE_TILT_ANGLE = 20f;
    private const float DEFAULT_DPI = 96;

    /// <summary>
    /// Base rig scale for 16:9 screens; the board width is added to it in SetupBoardSize.
    /// </summary>
    const float ZOOM_FOR_16_9_Aspect = 0.5f;

    //default zoom
    const float ZOOM_FOR_4_3_Aspect = 0.7f;

    #endregion Constants

    #region Inpector and private vars

    public Transform HighPoint;
    public Transform LowPoint;
    public Camera Camera;

    /// <summary>
    /// Built lazily from child transforms; transform.Find yields null for a child that is absent,
    /// so that environment's entry is null.
    /// </summary>
    private Dictionary<EnvironmentType, Transform> _highPoints;

    public Dictionary<EnvironmentType, Transform> HighPoints
    {
        get
        {
            if (_highPoints == null)
            {
                _highPoints = new Dictionary<EnvironmentType, Transform>()
                    {
                        {EnvironmentType.Oasis, transform.Find("HighPointEnvironentSettings/Oasis")},
                        {EnvironmentType.Forest, transform.Find("HighPointEnvironentSettings/Forest")},
                        {EnvironmentType.Volcano, transform.Find("HighPointEnvironentSettings/Volcano")}
                    };
            }

            return _highPoints;
        }
    }

    private Dictionary<EnvironmentType, Transform> _lowPoints;

    public Dictionary<EnvironmentType, Transform> LowPoints
    {
        get
        {
            if (_lowPoints == null)
            {
                _lowPoints = new Dictionary<EnvironmentType, Transform>()
                    {
                        {EnvironmentType.Oasis, transform.Find("LowPointEnvironentSettings/Oasis")},
                        {EnvironmentType.Forest, transform.Find("LowPointEnvironentSettings/Forest")},
                        {EnvironmentType.Volcano, transform.Find("LowPointEnvironentSettings/Volcano")}
                    };
            }

            return _lowPoints;
        }
    }

    public float CameraMoveTime = 0.5f;
    public float CameraResetTime = 0.8f;
    public float MoveSpeed = 1.2f;
    /// <summary>
    /// Hard pan limits in world units, set by SetupBoardSize and used by clamping, tilting and
    /// TiltBack.
    /// </summary>
    private float _minX, _maxX, _maxZ, _minZ;
    /// <summary>
    /// Camera pitch and yaw captured at setup; TiltCamera always tilts from these base angles, so
    /// tilts never accumulate.
    /// </summary>
    private float _rotX, _rotY;
    private float _realMoveSpeed;
    /// <summary>
    /// Last drag delta in screen pixels, kept so SlideCamera can coast in the same direction after
    /// release.
    /// </summary>
    private Vector2 _lastDelta = new Vector2(0, 0);
    private Transform _heroTransform;
    /// <summary>
    /// Camera local position at setup, the target StopPlayMode tweens back to.
    /// </summary>
    private Vector3 _cameraResetPoint;
    /// <summary>
    /// Rig world position at setup, the hero's starting position.
    /// </summary>
    private Vector3 _resetPoint;

    public bool InPlayMode { get; private set; }

    #endregion Inpector and private vars

    #region Flow

    /// <summary>
    /// Example for width 10 with a center tile at x 5: _minX = 5 - 4 - 2 + 0.5 - 2 = -2.5 and _maxX
    /// = 5 + 4 + 0.5 + 2 = 11.5. Because the width is even, _minX then drops to -3 and centerX to
    /// 4.5.
    /// </summary>
    public void SetupBoardSize(int height, int width, Vector3 heroPosition)
    {
        // Middle tile of row 0; UnityBoard.AllTiles must already hold it, so the board has to be
        // mapped before this call.
        Location center = new Location(width / 2, 0);
        var centerWorldPosition = UnityBoard.AllTiles[center].transform.position;
        var centerX = centerWorldPosition.x;
        var centerZ = centerWorldPosition.z;

        _minX = centerX - (width - EDGE_TILES) / 2f - EDGE_TILES + 0.5f - EDGE_TILES;
        _maxX = centerX + (width - EDGE_TILES) / 2f + 0.5f + EDGE_TILES;

        if (width % 2 == 0)
        {
            _minX -= 0.5f;
            centerX -= 0.5f;
        }

        Transform highPointTransform = HighPoints[EnvironmentController.CurrentEnvironment];
        // Levels 49 and 50 have their own high-point anchors instead of the environment's one.
        if (LevelManager.CurrentLevelId == 49)
        {
            highPointTransform = transform.Find("HighPointEnvironentSettings/49");
        }
        else if (LevelManager.CurrentLevelId == 50)
        {
            highPointTransform = transform.Find("HighPointEnvironentSettings/50");
        }

        // Camera and HighPoint both take the high anchor's pose, and LowPoint takes the low
        // anchor's pose, which StartPlayMode later tweens to.
        SetCameraTransform(Camera.transform, highPointTransform);
        SetCameraTransform(HighPoint, highPointTransform);
        SetCameraTransform(LowPoint, LowPoints[EnvironmentController.CurrentEnvironment]);

        transform.position = _resetPoint = heroPosition;

        //pure magic - documentation is unclear and visualising vectors was too time consuming
        Vector3 cameraTemp = Camera.transform.position;
        // Centers the camera on the board in X and Z, keeping the anchor's local offset, while its
        // height is taken straight from the local Y.
        cameraTemp.x = centerX + Camera.transform.localPosition.x;
        cameraTemp.y = Camera.transform.localPosition.y;
        cameraTemp.z = centerZ + Camera.transform.localPosition.z;
        Camera.transform.position = cameraTemp;
        // Stored after centering so StopPlayMode can return the camera to this framing.
        _cameraResetPoint = Camera.transform.localPosition;

        // Wider boards scale the rig up: a width of 10 on 16:9 gives 0.5 + 1.0 = 1.5.
        float finalScale = (UIController.AspectRatio == AspectRatio.SixteenByNine)
                               ? ZOOM_FOR_16_9_Aspect
                               : ZOOM_FOR_4_3_Aspect;
        float increase = width / 10F;
        float newScale = finalScale + increase;

        transform.localScale = new Vector3(newScale, newScale, newScale);

        // With height 12 and scale 1.5, _maxZ = 12 / 1.5 / 2 + 2 = 6, while _minZ sits two units
        // behind the camera's starting Z.
        _minZ = Camera.transform.position.z - EDGE_TILES;
        _maxZ = (height / newScale) / 2 + EDGE_TILES;

        _rotX = Camera.transform.eulerAngles.x;
        _rotY = Camera.transform.eulerAngles.y;
    }

    /// <summary>
    /// Copies world position and rotation, but applies the anchor's local scale as local scale.
    /// </summary>
    private static void SetCameraTransform(Transform cameraTransform, Transform cameraSettingsTransform)
    { 
        cameraTransform.position = cameraSettingsTransform.position;
        cameraTransform.rotation = cameraSettingsTransform.rotation;
        cameraTransform.localScale = cameraSettingsTransform.localScale;
    }

    /// <summary>
    /// Turns MoveSpeed per inch into world units per screen pixel. A reported dpi of 0 falls back
    /// to 96. Until this runs, _realMoveSpeed is 0 and drags move nothing.
    /// </summary>
    public void SetCanvasSize()
    {
        if (Screen.dpi != 0)
        {
            _realMoveSpeed = MoveSpeed / Screen.dpi;
        }
        else
        {
            _realMoveSpeed = MoveSpeed / DEFAULT_DPI;
        }
    }

    /// <summary>
    /// Tweens the camera down to the low anchor; from then on Update keeps the rig on the hero.
    /// </summary>
    public void StartPlayMode(Transform heroTransform)
    {
        InPlayMode = true;
        iTween.MoveTo(Camera.gameObject, LowPoint.position, CameraMoveTime);
        iTween.RotateTo(Camera.gameObject, LowPoint.rotation.eulerAngles, CameraMoveTime);
        _heroTransform = heroTransform;
    }

    /// <summary>
    /// The rig jumps back to its reset point, but the camera's world position is restored right
    /// after, so nothing visibly snaps. The camera then tweens back to its local reset point and
    /// high rotation.
    /// </summary>
    public void StopPlayMode()
    {
        InPlayMode = false;

        Vector3 cameraPosition = Camera.transform.position;
        transform.position = _resetPoint;
        Camera.transform.position = cameraPosition;
        iTween.RotateTo(Camera.gameObject, HighPoint.rotation.eulerAngles, CameraMoveTime);
        iTween.MoveTo(Camera.gameObject,
                      iTween.Hash(
                          "position", _cameraResetPoint,
                          "islocal", true,
                          "time", CameraMoveTime));
    }

    #endregion Flow

    #region Move controls

    public void TranslateCamera(Vector2 delta)
    {
        // Stops any running slide or tilt-back tween so the drag has sole control.
        iTween.Stop(Camera.gameObject);
        Camera.transform.position = getNewCameraPosition(delta.x, delta.y);
        _lastDelta = delta;
        TiltCamera();
    }

    /// <summary>
    /// The delta is negated so that the view follows the finger. Inside the inner zone (each limit
    /// pulled in by EDGE_TILES), movement is at full speed. Past it, pushing further outward
    /// divides the speed by a base plus twice the overshoot, so 0.5 units past the Z edge divides
    /// by 1.2 + 1 = 2.2. Moving back inward keeps full speed. Both axes are then hard-clamped to
    /// the outer limits.
    /// </summary>
    public Vector3 getNewCameraPosition(float deltaX, float deltaY)
    {
        Vector3 cameraOldPosition = Camera.transform.position;
        var nextCameraPosition = new Vector3(-deltaX, 0, -deltaY) * _realMoveSpeed + cameraOldPosition;

        float maxZForMath = _maxZ - EDGE_TILES;
        float minZForMath = _minZ + EDGE_TILES;
        if (nextCameraPosition.z <= minZForMath || nextCameraPosition.z >= maxZForMath)
        {
            float zMovementSpeed = _realMoveSpeed;

            //se esta fazendo mas está dentro dos limites
            if (nextCameraPosition.z > maxZForMath && deltaY < 0)
            {
                // Reached only when the next Z is past the far edge and the drag pushes further
                // out, since a negative deltaY increases Z.
                zMovementSpeed /= (1.2f) + (nextCameraPosition.z - maxZForMath)*2;
            }
            else if (nextCameraPosition.z < minZForMath && deltaY > 0)
            {
                zMovementSpeed /= (1.2f) + (minZForMath - nextCameraPosition.z)*2;
            }


            // Z is recomputed from the old position with the reduced speed, replacing the
            // full-speed value.
            nextCameraPosition.z = (-deltaY) * zMovementSpeed + cameraOldPosition.z;
        }

        float minXForMath = _minX + EDGE_TILES;
        float maxXForMath = _maxX - EDGE_TILES;
        if (nextCameraPosition.x <= minXForMath || nextCameraPosition.x >= maxXForMath)
        {
            float xMovementSpeed = _realMoveSpeed;
            //se esta fazendo mas está dentro dos limites
            if (nextCameraPosition.x > maxXForMath && deltaX < 0)
            {
                // X uses a base of 1.4 rather than 1.2, so resistance is slightly stronger
                // sideways.
                xMovementSpeed /= (1.4f) + (nextCameraPosition.x - maxXForMath)*2;
            }
            else if (nextCameraPosition.x < minXForMath && deltaX > 0)
            {
                xMovementSpeed /= (1.4f) + (minXForMath - nextCameraPosition.x)*2;
            }

            nextCameraPosition.x = (-deltaX) * xMovementSpeed + cameraOldPosition.x;
        }

        // Final hard limits; the rubber band only slows movement, and this clamp stops it.
        nextCameraPosition.x = Mathf.Clamp(nextCameraPosition.x, _minX, _maxX);
        nextCameraPosition.z = Mathf.Clamp(nextCameraPosition.z, _minZ, _maxZ);
        return nextCameraPosition;
    }

    /// <summary>
    /// Within EDGE_TILES of a Z limit, the pitch blends linearly from _rotX toward MAX_TILT_ANGLE
    /// (far edge) or MIN_TILT_ANGLE (near edge). Example: _maxZ 6, camera z 5, _rotX 50 gives (5 +
    /// 2 - 6) / 2 = 0.5, so the pitch is 50 + 0.5 * 30 = 65.
    /// </summary>
    public void TiltCamera()
    {
        float currentTiltAngle = _rotX;
        float currentTiltSideAngle = _rotY;

        float cameraZPosition = Camera.transform.position.z;
        float cameraXPosition = Camera.transform.position.x;

        if (cameraZPosition + EDGE_TILES > _maxZ)
        {
            float positionPercentage = ((cameraZPosition + EDGE_TILES - _maxZ)) / EDGE_TILES;
            float tiltDistance = MAX_TILT_ANGLE - _rotX;
            currentTiltAngle = _rotX + positionPercentage * tiltDistance;
        }
        else if (cameraZPosition - EDGE_TILES < _minZ)
        {
            float positionPercentage = (_minZ + EDGE_TILES - cameraZPosition) / EDGE_TILES;
            float tiltDistance = _rotX - MIN_TILT_ANGLE;
            currentTiltAngle = _rotX - positionPercentage * tiltDistance;
        }

        // Near the right limit the yaw goes toward -SIDE_TILT_ANGLE. Near the left limit the
        // percentage is negative, which with _rotY 0 gives a yaw of up to +20 at x = _minX.
        if (cameraXPosition + EDGE_TILES > _maxX)
        {
            float positionPercentage = (cameraXPosition + EDGE_TILES - _maxX) / EDGE_TILES;
            float tiltDistance = SIDE_TILT_ANGLE - _rotY;
            currentTiltSideAngle = -(_rotY + positionPercentage * tiltDistance);
        }
        else if (cameraXPosition - EDGE_TILES < _minX)
        {
            float positionPercentage = (cameraXPosition - EDGE_TILES - _minX) / EDGE_TILES;
            float tiltDistance = _rotY - SIDE_TILT_ANGLE;
            currentTiltSideAngle = (_rotY) + positionPercentage * tiltDistance;
        }

        // Roll is kept; only pitch and yaw are replaced.
        Vector3 nextCameraEulerAngles = new Vector3(currentTiltAngle, currentTiltSideAngle,
                                                    Camera.transform.eulerAngles.z);
        Camera.transform.eulerAngles = nextCameraEulerAngles;
    }

    /// <summary>
    /// Called by the StopDrag tween with ratio running from 0 to 1, so the coast step shrinks from
    /// the last full delta to nothing.
    /// </summary>
    public void SlideCamera(float ratio)
    {
        Camera.transform.position = getNewCameraPosition(_lastDelta.x * (1 - ratio), _lastDelta.y * (1 - ratio));
        TiltCamera();
    }

    public void StopDrag()
    {
        // Converts the last pixel delta to world units to judge how fast the release was.
        float maxDelta = Mathf.Max(Mathf.Abs(_lastDelta.x) * _realMoveSpeed, Mathf.Abs(_lastDelta.y) * _realMoveSpeed);
        // Slide time grows with the fourth power of the release speed, capped at SLIDE_LIMIT. A
        // speed of 0.075 gives 0.5^4 * 0.2 = 0.0125 s, and anything at or above 0.15 gives the
        // full 0.2 s.
        float timeToRun = (Mathf.Pow((Mathf.Min(maxDelta, SLIDE_LIMIT)/SLIDE_LIMIT),4)) * SLIDE_ANIMATION_MAX_TIME;

        // iTween calls SlideCamera and TiltBack by method name, so renaming them stops the slide
        // and tilt-back.
        iTween.ValueTo(Camera.gameObject,
                       iTween.Hash(
                           "from", 0,
                           "to", 1,
                           "time", timeToRun,
                           "onupdate", "SlideCamera",
                           "onupdatetarget", gameObject,
                           "oncomplete", "TiltBack",
                           "oncompletetarget", gameObject,
                           "easetype", iTween.EaseType.easeOutCubic));
    }

    /// <summary>
    /// If the camera came to rest inside the resistance margin, it tweens back to the inner
    /// boundary on the offending axes, re-tilting each frame as it goes. Otherwise it stays where
    /// it stopped.
    /// </summary>
    private void TiltBack()
    {
        bool targetIsOutside = false;

        float cameraZPosition = Camera.transform.position.z;
        float cameraXPosition = Camera.transform.position.x;

        if (cameraZPosition > _maxZ - EDGE_TILES)
        {
            cameraZPosition = _maxZ - EDGE_TILES;
            targetIsOutside = true;
        }
        else if (cameraZPosition < _minZ + EDGE_TILES)
        {
            cameraZPosition = _minZ + EDGE_TILES;
            targetIsOutside = true;
        }

        if (cameraXPosition > _maxX - EDGE_TILES)
        {
            cameraXPosition = _maxX - EDGE_TILES;
            targetIsOutside = true;
        }
        else if (cameraXPosition < _minX + EDGE_TILES)
        {
            cameraXPosition = _minX + EDGE_TILES;
            targetIsOutside = true;
        }

        if (targetIsOutside)
        {
            iTween.MoveTo(Camera.gameObject,
                          iTween.Hash(
                              "z", cameraZPosition,
                              "x", cameraXPosition,
                              "time", CameraMoveTime,
                              "onupdate", "TiltCamera",
                              "onupdatetarget", gameObject));
        }
    }

    #endregion Move controls

    /// <summary>
    /// Moves the rig, not the camera, so the camera's local offset to the hero is kept.
    /// </summary>
    private void Update()
    {
        if (InPlayMode && _heroTransform != null)
        {
            transform.position = _heroTransform.position;
        }
    }
}
