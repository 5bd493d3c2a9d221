/*
 * Turns a target around its z axis toward a limit angle while the device is tilted, or straightens
 * it at once after a touch or manualTrigger. begin shows the lean indicator, starts tilt rotation
 * and hooks the SpriteTouch; end removes the hook and hides the indicator; Update does the
 * turning, and whichever branch reaches the limit calls end and raises onFinished.
 */
using System;
using UnityEngine;

/// <summary>
/// 重力感应倾斜工具(在主要情节时候通过倾斜转动，有的指定物体
/// </summary>
public class GravityLeanTool : MonoBehaviour
{
    [Tooltip("限制的旋转角度（欧拉），左+，右-")]
    public float endEulerAngles;

    public Transform target;
    public bool enableSpriteTouchTrigger = true;
    /// <summary>
    /// Raised from Update when either kind of turn ends within its margin.
    /// </summary>
    public event Action onFinished;

    private bool _enableRotate;
    private float _endEulerAngles;
    private bool _isManualTrigger;

    // Use this for initialization
    private void Start()
    {
        if (!target)
        {
            target = transform;
        }
        // localEulerAngles.z reads in 0 to 360, so a limit of -30 is stored as 330 for the angle
        // comparisons.
        if (endEulerAngles < 0)
        {
            _endEulerAngles = 360 + endEulerAngles;
        }
        else
        {
            _endEulerAngles = endEulerAngles;
        }
    }

    private void showIndicator()
    {
        // The indicator is told "left" for a negative limit.
        bool isLeft = endEulerAngles < 0;
        Messenger.DispatchEvent<Vector3, bool>("EVENT_SHOW_LEAN", transform.position, isLeft);
    }

    private void hideIndicator()
    {
        Messenger.DispatchEvent("EVENT_HIDE_LEAN");
    }

    private void onTouchDown()
    {
        manualTrigger();
    }

    public void begin()
    {
        showIndicator();
        _enableRotate = true;

        //侦听点击，当玩家点击指定区域后，自动便正
        if (enableSpriteTouchTrigger)
        {
            SpriteTouch spriteTouch = GetComponent<SpriteTouch>();
            if (spriteTouch != null)
            {
                // The listener is removed in end, but SpriteTouch stays enabled after it.
                GetComponent<SpriteTouch>().onDown.AddListener(onTouchDown);
                GetComponent<SpriteTouch>().enabled = true;
            }
        }
    }

    public void end()
    {
        if (enableSpriteTouchTrigger)
        {
            SpriteTouch spriteTouch = GetComponent<SpriteTouch>();
            if (spriteTouch != null)
            {
                GetComponent<SpriteTouch>().onDown.RemoveListener(onTouchDown);
            }
        }
        _enableRotate = false;
        hideIndicator();
    }

    /// <summary>
    /// 直接将挂载的手机物体放正
    /// </summary>
    public void manualTrigger()
    {
        end();
        // Set after end has turned off the tilt branch, so Update moves to the manual branch next
        // frame; this works even if begin was never called.
        _isManualTrigger = true;
    }

    //check if phone in safe rotate range
    private void Update()
    {
        if (_enableRotate)
        {
            // Tilt turns 80 degrees per second, only toward the limit's side: a negative limit
            // needs acceleration.x above 0.1, a positive one below -0.1. A step never passes the
            // limit.
            float step = Mathf.Min(Time.deltaTime * 80f, Mathf.Abs(Mathf.DeltaAngle(target.localEulerAngles.z, _endEulerAngles)));
            if (Input.acceleration.x > 0.1f && endEulerAngles < 0)
            {
                target.Rotate(Vector3.back, step);
            }
            else if (Input.acceleration.x < -0.1f && endEulerAngles > 0)
            {
                target.Rotate(Vector3.forward, step);
            }
            float distance = Mathf.Abs(Mathf.DeltaAngle(target.localEulerAngles.z, _endEulerAngles));
            // Within 1 degree the tilt counts as finished; end clears _enableRotate, so onFinished
            // fires only once.
            if (distance < 1.0f)
            {
                end();
                if (onFinished != null)
                {
                    onFinished();
                }
            }
        }
        else if (_isManualTrigger)
        {
            // Manual straightening turns 300 degrees per second and stops on the limit.
            float step = Mathf.Min(Time.deltaTime * 300, Mathf.Abs(Mathf.DeltaAngle(target.localEulerAngles.z, _endEulerAngles)));
            // The raw difference picks the shorter way round: from 10 toward 330 the difference is
            // 320, over 180, so it turns back through 0 for 40 degrees.
            if (_endEulerAngles - target.localEulerAngles.z > 0)
            {
                if (_endEulerAngles - target.localEulerAngles.z < 180)
                {
                    target.Rotate(Vector3.forward, step);
                }
                else
                {
                    target.Rotate(Vector3.back, step);
                }
            }
            else
            {
                // Likewise a gap over 180 degrees below turns forward across 360.
                target.Rotate(_endEulerAngles - target.localEulerAngles.z > -180 ? Vector3.back : Vector3.forward, step);
            }
            float distance = Mathf.Abs(Mathf.DeltaAngle(target.localEulerAngles.z, _endEulerAngles));
            // The wider 2-degree margin ends the manual turn, and the flag is cleared so this
            // branch stops running.
            if (distance < 2.0f)
            {
                _isManualTrigger = false;
                end();
                if (onFinished != null)
                {
                    onFinished();
                }
            }
        }
    }
}
