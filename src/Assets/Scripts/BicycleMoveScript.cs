/*
 * Two MonoBehaviours move rider models around copies of a shared DOTween path, and each rider's
 * Speed scales both its path tween and its animator. Main1 also reads JSON rider updates from the
 * UDP queue each frame and builds a row of clickable head icons. It parents the camera to one
 * focused rider and moves focus on right-click or after a fixed interval. Main2 sets up the same
 * path movement without networking and only advances a rider counter on a timer. In both, Start
 * must build the BicycleVO list before Update indexes it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using DG.Tweening;

/// <summary>
/// 展厅使用的类
/// </summary>
public class Main1 : MonoBehaviour
{
    public GameObject headPreb;
    public GameObject headGroup;
    [Header("自行车选手")]
    public List<GameObject> bicycleList = new List<GameObject>();
    public Camera curCamera;
    /// <summary>
    /// Seconds for one lap at timeScale 1; each frame the tween's timeScale is set to the rider's
    /// Speed.
    /// </summary>
    public float durTime = 1200;
    /// <summary>
    /// Supplies the waypoints and path type that every rider's own path is copied from.
    /// </summary>
    public DOTweenPath prePath;
    /// <summary>
    /// Indexed by rider number in Start, so it needs at least as many sprites as bicycleList has
    /// riders.
    /// </summary>
    public List<Sprite> headSpriteList;

    /// <summary>
    /// Seconds the camera stays on one rider before Update moves focus to the next.
    /// </summary>
    private float nextPlayerTime = 120;
    /// <summary>
    /// Camera offset in the focused rider's local space, applied each time focus changes.
    /// </summary>
    private Vector3 cameraPosition = new Vector3(0, 2f, -2.5f);
    private List<Outline> headOutLineList = new List<Outline>();
    /// <summary>
    /// Resting anchored Y of every head icon; the focused icon sits 10 below it.
    /// </summary>
    private float headOrgY = 100;
    private List<GameObject> headList = new List<GameObject>();

    private List<BicycleVO> bicycleVOList = new List<BicycleVO>();
    /// <summary>
    /// Holds the same BicycleVO objects as bicycleVOList, keyed by the ID that incoming messages
    /// carry.
    /// </summary>
    private Dictionary<int, BicycleVO> bicycleVODirc = new Dictionary<int, BicycleVO>();

    /// <summary>
    /// Both text lists are filled in Start in rider order, so index i always refers to rider i.
    /// </summary>
    public List<Text> playerHeadTxtList = new List<Text>();
    public List<Text> upNameTxtList = new List<Text>();


    /// <summary>
    /// Time.time of the last focus change, compared against nextPlayerTime in Update.
    /// </summary>
    private float timeCal;
    private int curPlayer;
    private int UDPPort;


    void Awake()
    {

        // A non-numeric port setting makes int.Parse throw here, before Start runs.
        UDPPort = int.Parse(XMLManager.UDPPort);

    }
    void Start()
    {
        // Update later reads incoming messages from this singleton's dataQueue.
        UDPManager.GetInstance().StartConnect(UDPPort);

        Vector3[] wayPoint = prePath.wps.ToArray();

        //动态添加骑手头像列表
        float space = 24;
        float headSizeX = headPreb.GetComponent<RectTransform>().sizeDelta.x;
        // Total width of the head row is Count icons plus a gap between each pair; e.g. 4 icons of
        // width 100 with space 24 give 4 * 124 - 24 = 472, so half is 236.
        float RealX = bicycleList.Count * (headSizeX + space) - space;
        float half = RealX / 2.0f;

        // Each rider gets a label, a jittered path tween, a BicycleVO and a head icon, all at
        // index i.
        for (int i = 0; i < bicycleList.Count; i++)
        {
            string tempName = "玩家 " + (i + 1);
            Text playerHeadTxt = bicycleList[i].GetComponentInChildren<Text>();
            playerHeadTxt.text = tempName;
            playerHeadTxtList.Add(playerHeadTxt);

            // Cloning gives each rider its own array, so the offsets below leave prePath's
            // waypoints untouched.
            Vector3[] tempPosList = (Vector3[])wayPoint.Clone();
            for (int j = 0; j < tempPosList.Length; j++)
            {
                Vector3 temPos = tempPosList[j];
                temPos.x -= 18;
                // Shifts every waypoint 18 left, then right by 3 per rider index, plus random
                // jitter of up to 2 on x and z; rider 2's points move by -12 on x before jitter.
                temPos = new Vector3(temPos.x + 3 * i + Random.Range(-2f, 2f), temPos.y, temPos.z + Random.Range(-2f, 2f));
                tempPosList[j] = temPos;
            }


            BicycleVO bicycleVO = new BicycleVO();
            // Loops forever with linear ease and is never auto-killed, so later timeScale changes
            // pause or speed up this one tween instead of needing a new one.
            var pathTweener = bicycleList[i].transform.
                DOPath(tempPosList, durTime, prePath.pathType, PathMode.Full3D, 10).
                SetAutoKill(false).SetLoops(-1).SetEase(Ease.Linear).SetLookAt(0).SetOptions(true, AxisConstraint.None, AxisConstraint.None);
            // Builds the path now so the tween is ready before the first Update sets its
            // timeScale.
            pathTweener.ForceInit();
            bicycleVO.ID = i;
            bicycleVO.pathTweener = pathTweener;
            bicycleVO.animator = bicycleList[i].GetComponent<Animator>();
            bicycleVOList.Add(bicycleVO);
            bicycleVODirc.Add(bicycleVO.ID, bicycleVO);
            GameObject tempHead = Instantiate(headPreb, headGroup.transform);
            Vector2 vector2 = tempHead.GetComponent<RectTransform>().anchoredPosition;
            vector2.y = headOrgY;
            // Places icon i at -half + i * (headSizeX + space) + headSizeX; with the numbers
            // above, icon 0 lands at -136 and icon 3 at 236.
            vector2.x = -half + i * space + i * headSizeX + headSizeX;
            tempHead.GetComponent<RectTransform>().anchoredPosition = vector2;
            // The icon's name stores its index as text, and the click handler parses it back to
            // choose that rider.
            tempHead.name = i + "";
            Button btn = tempHead.GetComponent<Button>();
            btn.onClick.AddListener(
                () =>
                {
                    ChangeHead(int.Parse(tempHead.name));
                }
                );
            Text upHeadTxt = tempHead.transform.Find("name").GetComponent<Text>();
            upHeadTxt.text = tempName;
            upNameTxtList.Add(upHeadTxt);
            headOutLineList.Add(tempHead.GetComponent<Outline>());
            tempHead.GetComponent<Image>().sprite = headSpriteList[i];
            headList.Add(tempHead);
        }
        // curPlayer is still 0 here, so the first rider gets focus and the timer starts.
        ChangeHead(curPlayer);


    }
    /// <summary>
    /// Moves the camera onto the rider at PlayerID, restarts the focus timer, and marks that
    /// rider's head icon with its outline, a lower position and a larger scale.
    /// </summary>
    void ChangeHead(int PlayerID)
    {
        //判断是否超出玩家数量
        if (PlayerID >= bicycleList.Count)
        {
            // Only indexes at or past the rider count wrap; e.g. with 4 riders, 4 becomes 0, which
            // is how Update's curPlayer++ cycles.
            PlayerID = 0;
        }
        curPlayer = PlayerID;

        timeCal = Time.time;
        // Parenting the camera to the rider makes it follow the rider's path motion without
        // per-frame code.
        curCamera.transform.parent = bicycleList[curPlayer].transform;
        curCamera.transform.localPosition = cameraPosition;
        curCamera.transform.localRotation = Quaternion.identity;
        // All outlines are turned off first, so only the focused icon keeps one.
        for (int i = 0; i < headOutLineList.Count; i++)
        {
            headOutLineList[i].enabled = false;
        }
        headOutLineList[curPlayer].enabled = true;

        RectTransform upRect;
        Vector2 upVec2;
        Vector3 orgScale = new Vector3(1, 1, 1);


        // Every icon returns to headOrgY and scale 1 before the chosen one changes, so the
        // previous focus does not stay enlarged.
        for (int i = 0; i < headList.Count; i++)
        {
            GameObject tempGo = headList[i];
            upRect = tempGo.GetComponent<RectTransform>();
            upVec2 = upRect.anchoredPosition;
            upVec2.y = headOrgY;
            upRect.anchoredPosition = upVec2;
            upRect.localScale = orgScale;
        }
        upRect = headList[PlayerID].GetComponent<RectTransform>();
        upVec2 = upRect.anchoredPosition;
        // The focused icon drops to headOrgY - 10 (90 with the default 100) and scales to 1.2 on x
        // and y.
        upVec2.y = headOrgY - 10;
        upRect.anchoredPosition = upVec2;
        Vector3 scale = new Vector3(1.2f, 1.2f, 1.0f);
        upRect.localScale = scale;
    }

    void Update()
    {
        // An empty string means no message, and the while loop below stops on it.
        string JSON_Data =string.Empty;
        if (UDPManager.GetInstance().dataQueue.Count > 0)
        {
            JSON_Data = UDPManager.GetInstance().dataQueue.Dequeue().ToString();
        }
		// Handles every message queued so far; later values for a rider overwrite earlier ones in
		// the same frame.
		while (JSON_Data != null && JSON_Data != string.Empty) {
			// Each message must parse as BicycleJSONDataVO and carry an ID from 0 to Count-1, the
			// keys added in Start; any other ID makes the dictionary lookup throw.
			BicycleJSONDataVO bicycleData = JsonUtility.FromJson<BicycleJSONDataVO>(JSON_Data);

            bicycleVODirc[bicycleData.ID].playerName = bicycleData.userName;
            bicycleVODirc[bicycleData.ID].Speed = bicycleData.speed;

            bicycleVODirc[bicycleData.ID].activeFlag = true;
            JSON_Data = UDPManager.GetInstance().dataQueue.Count > 0 ? UDPManager.GetInstance().dataQueue.Dequeue().ToString() : string.Empty;
        }
        // Discards anything still in the queue once the loop has ended.
        UDPManager.GetInstance().dataQueue.Clear();

            for (int i = 0; i < bicycleVOList.Count; i++)
            {
            BicycleVO bicycleVO = bicycleVOList[i];
            // addSpeed is zeroed each frame, so the next line leaves Speed unchanged; speed comes
            // only from messages and decScaleSpeed.
            bicycleVO.addSpeed = 0;

            if (bicycleVO.Speed < bicycleVO.maxSpeed) bicycleVO.Speed += bicycleVO.addSpeed;

            // A positive Speed is adjusted by decScaleSpeed each frame, and zero or below is
            // clamped to 0.
            if (bicycleVO.Speed > 0)
            {
                bicycleVO.Speed += bicycleVO.decScaleSpeed;
            }
            else
            {
                bicycleVO.Speed = 0;

            }
            if (bicycleVO.animator)
            {
                bicycleVO.animator.speed = bicycleVO.Speed;
            }

			if (bicycleVO.playerName != null && bicycleVO.playerName != string.Empty)
			{
				playerHeadTxtList[i].text = bicycleVO.playerName;
				upNameTxtList[i].text = bicycleVO.playerName;
			}
            // A timeScale of 0 freezes the rider on its path; a Speed of 2 runs the lap twice as
            // fast as durTime.
            bicycleVO.pathTweener.timeScale = bicycleVO.Speed;
        }

        // Releasing the right mouse button, or nextPlayerTime seconds since the last change, moves
        // focus to the next rider; ChangeHead wraps past the last one.
        if (Input.GetMouseButtonUp(1) || Time.time - timeCal > nextPlayerTime)
        {
            curPlayer++;
            ChangeHead(curPlayer);
        }
    }
    void OnApplicationQuit()
    {
        // Closes the UDP connection started in Start.
        UDPManager.GetInstance().UDPClose();
    }
}
/// <summary>
/// Runs riders on offset copies of prePath like Main1, but with no networking, head icons or camera
/// moves; in this class speed changes only through addSpeed and decScaleSpeed.
/// </summary>
public class Main2 : MonoBehaviour
{
    [Header("自行车选手")]
    public List<GameObject> bicycleList = new List<GameObject>();
    public DOTweenPath prePath;

    private List<BicycleVO> bicycleVOList = new List<BicycleVO>();
    public float durTime = 1200;


    private float timeCal;
    /// <summary>
    /// Seconds between steps of curPlayer in Update.
    /// </summary>
    private float nextPlayerTime = 10;
    private int curPlayer;
    void Start()
    {
        Util_Tool.FullScreen();
        Vector3[] wayPoint = prePath.wps.ToArray();
        for (int i = 0; i < bicycleList.Count; i++)
        {
            bicycleList[i].GetComponentInChildren<UnityEngine.UI.Text>().text = "Player " + (i + 1);
            Vector3[] tempPosList = (Vector3[])wayPoint.Clone();
            for (int j = 0; j < tempPosList.Length; j++)
            {
                Vector3 temPos = tempPosList[j];
                // Riders are spaced 1.2 apart on x with random z jitter of up to 2, with no fixed
                // x shift as in Main1.
                temPos = new Vector3(temPos.x + i * 1.2f, temPos.y, temPos.z + Random.Range(-2f, 2f));
                tempPosList[j] = temPos;
            }

            BicycleVO bicycleVO = new BicycleVO();
            var pathTweener = bicycleList[i].transform.
                DOPath(tempPosList, durTime, prePath.pathType, PathMode.Full3D, 10).
                SetAutoKill(false).SetLoops(-1).SetEase(Ease.Linear).SetLookAt(0).SetOptions(true, AxisConstraint.None, AxisConstraint.None);
            pathTweener.ForceInit();
            bicycleVO.pathTweener = pathTweener;

            bicycleVO.animator = bicycleList[i].GetComponent<Animator>();
            bicycleVOList.Add(bicycleVO);
        }
        // Starts the timer that Update compares against nextPlayerTime.
        timeCal = Time.time;
    }
    void Update()
    {

        for (int i = 0; i < bicycleVOList.Count; i++)
        {
            BicycleVO bicycleVO = bicycleVOList[i];
            // Speed grows by addSpeed until it reaches maxSpeed; then a positive Speed is adjusted
            // by decScaleSpeed, and anything at or below zero is clamped to 0.
            if (bicycleVO.Speed < bicycleVO.maxSpeed) bicycleVO.Speed += bicycleVO.addSpeed;

            if (bicycleVO.Speed > 0)
            {
                bicycleVO.Speed += bicycleVO.decScaleSpeed;

            }
            else
            {
                bicycleVO.Speed = 0;

            }
            if (bicycleVO.animator)
            {
                bicycleVO.animator.speed = bicycleVO.Speed;
            }
            // Speed drives both animator playback and path progress, so 0 stops the rider in
            // place.
            bicycleVO.pathTweener.timeScale = bicycleVO.Speed;
        }
        if (Time.time - timeCal > nextPlayerTime)
        {
            // Resetting timeCal restarts the interval, and curPlayer wraps to 0 after the last
            // rider.
            timeCal = Time.time;
            curPlayer++;
            if (curPlayer >= bicycleList.Count)
            {
                curPlayer = 0;
            }
        }
    }
}
