/*
 * Holds one rider's live state: identity, speed, distance, rank, sensor values and the Animator,
 * body and path tween that show the rider. Setting Speed also sets scaleSpeed from the shared
 * speedBelt ratio.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 一个骑手的状态
/// </summary>
public class BicycleVO
{
    //速度(km/h)到路径动画速度的比例
    public static float speedBelt = 0.1f;
    //超过3km/h多少秒后镜头切到刚开始骑的骑手
    public static float Change_Time = 3;

    public int ID;
    public string machineName;
    public string playerName;
    private float speed;
    /// <summary>
    /// 速度(km/h)，同时设置scaleSpeed
    /// </summary>
    public float Speed
    {
        get { return speed; }
        set
        {
            speed = value;
            // Speed 15 with speedBelt 0.1 gives scaleSpeed 1.5; writing scaleSpeed directly leaves
            // speed unchanged.
            scaleSpeed = value * speedBelt;
        }
    }
    public float scaleSpeed;
    public float addSpeed = 0.1f;
    public float maxSpeed = 20;
    //每帧的衰减
    public float decScaleSpeed = -0.01f;
    public float distance;
    public int rank;
    public float runTime;
    public bool isAppear;
    public bool activeFlag;
    public float forceLeft;
    public float forceRight;
    public int steps;
    public float calories;
    public Animator animator;
    public Transform body;
    public DOTweenPath tweenPath;
    public Tween tween;
    public Tweener pathTweener;
}
