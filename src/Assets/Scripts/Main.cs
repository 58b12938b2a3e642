/*
 * Drives the main display: it tells a local listener the program has started, reads rider updates
 * from the UDP queue, and turns them into path motion, animation, rankings and on-screen text for
 * each bike. Start pairs each bike GameObject with a BicycleVO, which Update changes every frame;
 * sortListBicycleVOList holds the same objects re-sorted by distance to assign ranks. The camera
 * is parented to one focused rider. Focus moves when a rider starts pedalling, on right-click,
 * after a timeout, or when the focused rider stops. Escape toggles a close panel that pauses time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using DG.Tweening;
/// <summary>
/// 主要玩家切换和数据收集展示
/// </summary>
public class Main : MonoBehaviour
{
    [Header("自行车选手")]
    public List<GameObject> bicycleGOList = new List<GameObject>();
    [Header("骑手信息列表物体")]
    public List<GameObject> playerInfoGOList = new List<GameObject>();
    /// <summary>
    /// One wrapper per info panel, at the same index as playerInfoGOList; Update fills panel i from
    /// rider i.
    /// </summary>
    private List<PlayerInfo> PlayerInfoList = new List<PlayerInfo>();
    private List<RectTransform> playerInfoGORecList = new List<RectTransform>();
    private List<Vector2> playerInfoGOPos = new List<Vector2>();

    [Header("骑手视窗列表物体")]
    public List<GameObject> playerViewGOList = new List<GameObject>();
    private List<RectTransform> playerViewGORecList = new List<RectTransform>();
    private List<Vector2> playerViewGOPos = new List<Vector2>();

    [Header("骑手头上的文本列表")]
    public List<Text> playerHeadTxtList = new List<Text>();
    private List<int> infoPosIndexList = new List<int>();
    [Header("是否测试模式")]
    public bool isTest;
    /// <summary>
    /// Camera offset in the focused bike's local space.
    /// </summary>
    Vector3 cameraPosition = new Vector3(0, 2f, -5.5f);
    private float nextPlayerTime = 20;

    List<BicycleVO> bicycleVOList = new List<BicycleVO>();
    List<BicycleVO> sortListBicycleVOList = new List<BicycleVO>();
    Dictionary<int, BicycleVO> bicycleVODirc = new Dictionary<int, BicycleVO>();

    [Header("关闭提示面板")]
    public GameObject closePanel;
    //主UI玩家名
    [Header("主UI名字")]
    public Text MainUI_Name;
    //主UI速度
    [Header("主UI速度")]
    public Text MainUI_Speed;
    //主UI卡路里
    [Header("主UI卡路里")]
    public Text MainUI_Calorie;
    //主UI里程
    [Header("主UI里程")]
    public Text MainUI_Distance;
    [Header("名次")]
    public Text MingciTxt;
    /// <summary>
    /// Factor applied to incoming speeds below 2 when they are stored.
    /// </summary>
    private float multiSpeed = 3f;
	
    [Header("切换大屏幕显示的摄像机")]
    public Camera curCamera;
    private int curPlayer;
    private float timeCal;
    private float sortDelayCal;
    private int UDPPort;
    //端口号为玩家发送过来的端口号，udp_port为UE4发送回到玩家的端口号
    private int UDP_Port;
    /// <summary>
    /// Minimum seconds between rank re-sorts in Update.
    /// </summary>
    private const float rankSortIntervel = 1;
    /// <summary>
    /// Starts false and is set once any rider enters riding from idle; until then every path tween
    /// stays at timeScale 0.
    /// </summary>
    bool readed = false;
    int infoNum = 0;
    //调整骑车坡度的趣味性
    private const float Change_Scale_Speed = 0.09F;
    //切换镜头的骑手多少米
    private const float Change_Focus_Value = 3;
    /// <summary>
    /// Continuous seconds the focused rider has spent at Speed 0 or below, compared with
    /// Stop_Long_Time.
    /// </summary>
    private float stopTime;
    public GameObject XYGameObjects;
    public Text closeTips;
    public Text closeYes;
    public Text closeNo;
    /// <summary>
    /// Public and static, so it can be read without a Main instance; it is set from
    /// XMLManager.English in Awake.
    /// </summary>
    public static bool ifEnglish = false;

    void Awake()
    {
        // All three settings go through int.Parse or bool.Parse, so a malformed value throws in
        // Awake.
        UDPPort = int.Parse(XMLManager.UDPPort);
        UDP_Port = int.Parse(XMLManager.UDP_Port);
        ifEnglish = bool.Parse(XMLManager.English);

        //START:告诉玩家程序开始了
        string startString = "{'MsgID':'3','GameState':1}";
        UDPManager.SendUdp(UDP_Port, "127.0.0.1", startString);
        if (ifEnglish)
        {
            closeTips.text = "Exit?";
            closeYes.text = "Yes";
            closeNo.text = "No";
        }
    }


    void Start()
    {
        //接收UDP发送过来的数据
        UDPManager.GetInstance().StartConnect(UDPPort);

        infoNum = playerInfoGOList.Count;
        //绿幕 屏幕显示
        for (int i = 0; i < playerInfoGOList.Count; i++)
        {
            // The PlayerInfo constructor looks up named child Texts, so each panel must have them.
            PlayerInfoList.Add(new PlayerInfo(playerInfoGOList[i]));
            // Placeholder speed text, shown until Update writes a real speed.
            PlayerInfoList[i].SpeedStr = "加油!";
            if (ifEnglish)
            {
                PlayerInfoList[i].SpeedStr = "Go Go Go!";
            }
            //根据PlayerInfo的名字拿到速度排名的第几个
            string tempName = playerInfoGOList[i].name;
            // The characters after the tenth in the panel's name must parse as an integer; that
            // number, not i, is the rider the button focuses.
            int index = int.Parse(tempName.Substring(10));
            Button btn = playerInfoGOList[i].GetComponentInChildren<Button>();
            //添加点击事件，正对这个玩家进行编号
            btn.onClick.AddListener(
                () =>
                {
                    // index is a new local on each iteration, so each button's lambda keeps its
                    // own value.
                    ChangeFocus(index);
                }
                );

            // playerViewGOList is indexed by i too, so it needs at least as many entries as
            // playerInfoGOList.
            RectTransform viewRT = playerViewGOList[i].GetComponent<RectTransform>();
            playerViewGORecList.Add(viewRT);
            playerViewGOPos.Add(viewRT.anchoredPosition);

            RectTransform infoRT = playerInfoGOList[i].GetComponent<RectTransform>();
            playerInfoGORecList.Add(infoRT);

            playerInfoGOPos.Add(infoRT.anchoredPosition);
        }
        // Both panel sets start hidden, and nothing in this class shows them again.
        for (int i = 0; i < playerInfoGOList.Count; i++)
        {
            playerInfoGOList[i].SetActive(false);
            playerViewGOList[i].SetActive(false);
        }
        infoNum = 0;
        for (int i = 0; i < bicycleGOList.Count; i++)
        {
            BicycleVO bicycleVO = new BicycleVO();
            bicycleVO.tweenPath = bicycleGOList[i].GetComponent<DOTweenPath>();
            // Uses the tween that the bike's DOTweenPath already has, frozen with timeScale 0 so
            // bikes stay still until data arrives.
            bicycleVO.tween = bicycleGOList[i].GetComponent<DOTweenPath>().GetTween();
            bicycleVO.tween.timeScale = 0;
            bicycleVO.ID = i;
            // The Animator is searched for in children, and the bike's first child is taken as the
            // body that leans in Update.
            bicycleVO.animator = bicycleGOList[i].GetComponentInChildren<Animator>();
            bicycleVO.body = bicycleGOList[i].transform.GetChild(0);

            bicycleVOList.Add(bicycleVO);
            // The same object goes into both lists: sorting sortListBicycleVOList reorders only
            // that list, while bicycleVOList keeps ID order and sees the rank written back.
            sortListBicycleVOList.Add(bicycleVO);
            bicycleVODirc.Add(bicycleVO.ID, bicycleVO);
        }

        closePanel.SetActive(false);
        // curPlayer is 0 here, so the first bike gets the camera.
        ChangeFocus(curPlayer);
    }
    #region 高亮显示当前骑手
    /// <summary>
    /// 切换当前的骑手
    /// </summary>
    /// <param name="PlayerID"></param>
    void ChangeFocus(int PlayerID, bool isAddUpTime = false)
    {
        //判断是否超出玩家数量
        if (PlayerID >= bicycleGOList.Count)
        {
            // Only indexes at or above the bike count wrap to 0; e.g. with 5 bikes, 5 becomes 0.
            PlayerID = 0;
        }
        curPlayer = PlayerID;

        // Restarts the timer that Update checks against nextPlayerTime.
        timeCal = Time.time;

        // Parenting makes the camera follow the bike along its path, and the local position and
        // identity rotation place it at cameraPosition, aligned with the bike.
        curCamera.transform.parent = bicycleGOList[curPlayer].transform;
        curCamera.transform.localPosition = cameraPosition;
        curCamera.transform.localRotation = Quaternion.identity;
    }

    #endregion
    bool Change_Rank_TO_1;
    void Update()
    {
        // Escape toggles the close panel before the rest of the frame's work.
        IfPressKey();
        int isStop_Count = 0;
        // isStop_Count starts at 1 if the focused rider had a positive Speed at frame start;
        // reaching Stop_Long_Time adds one more, and only a count above 1 triggers a switch.
        if (bicycleVOList[curPlayer].Speed > 0) isStop_Count = 1;
        #region 读数据并赋值
        string JSON_Data = string.Empty;
        if (UDPManager.GetInstance().dataQueue.Count > 0)
        {
            // A null entry leaves JSON_Data empty, so the loop below is skipped.
            object tempObj = UDPManager.GetInstance().dataQueue.Dequeue();
            if (tempObj != null)
            {
                JSON_Data = tempObj.ToString();
            }
        }
        // Processes queued messages one at a time; any exception from parsing or lookup is caught
        // inside, so that message is skipped and the loop continues.
        while (JSON_Data != null && JSON_Data != string.Empty)
        {
            try
            {
                JObject obj = (JObject)JsonConvert.DeserializeObject(JSON_Data);
                if (obj != null)
                {
                    // MsgID "1" carries rider data and "2" carries game state; other IDs are
                    // ignored.
                    switch (obj["MsgID"].ToString())
                    {
                        case "1":
                            BicycleJSONDataVO bicycleData = JsonUtility.FromJson<BicycleJSONDataVO>(JSON_Data);
                            // Marks a rider as newly appeared when its stored Speed was at most 3
                            // and the new raw speed is above 3, e.g. 2.5 then 4. The raw value is
                            // tested, so 1.5, later stored as 4.5, does not count.
                            if (bicycleVODirc[bicycleData.ID].Speed <= Change_Focus_Value && bicycleData.speed > Change_Focus_Value) bicycleVODirc[bicycleData.ID].isAppear = true;

                            bicycleVODirc[bicycleData.ID].ID = bicycleData.ID;
                            // userName holds a machine name, optionally followed by a comma and a
                            // player name: "A,B" gives machine A and player B, and "A" gives
                            // machine A with an empty player.
                            string[] strs = bicycleData.userName.Split(',');
                            if (strs != null&&strs.Length>0)
                            {
                                bicycleVODirc[bicycleData.ID].machineName = strs[0];
                                bicycleVODirc[bicycleData.ID].playerName = string.Empty;
                                if (strs.Length > 1)
                                    bicycleVODirc[bicycleData.ID].playerName = strs[1];
                            }
                            bicycleVODirc[bicycleData.ID].Speed = bicycleData.speed;
                            //调低骑行进屏幕的速度
                            if (bicycleData.speed < 2)
                            {
                                // Speeds below 2 are stored multiplied by multiSpeed; e.g. 1.5
                                // becomes 4.5.
                                bicycleVODirc[bicycleData.ID].Speed *= multiSpeed;
                            }
                            bicycleVODirc[bicycleData.ID].forceLeft = bicycleData.forceLeft;
                            bicycleVODirc[bicycleData.ID].forceRight = bicycleData.forceRight;
                            bicycleVODirc[bicycleData.ID].steps = bicycleData.steps;
                            bicycleVODirc[bicycleData.ID].calories = bicycleData.calories;
                            bicycleVODirc[bicycleData.ID].activeFlag = true;
                            break;
                        case "2":
                            StatusJSONDataVO statusData = JsonUtility.FromJson<StatusJSONDataVO>(JSON_Data);
                            // GameState is compared as the string "0", and that value quits the
                            // application.
                            if (statusData.GameState =="0")
                            {
                                Application.Quit();
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Takes the next message, or an empty string to end the loop.
            JSON_Data = UDPManager.GetInstance().dataQueue.Count > 0 ? UDPManager.GetInstance().dataQueue.Dequeue().ToString() : string.Empty;
        }
        #endregion 

        // Discards anything left in the queue after the loop.
        UDPManager.GetInstance().dataQueue.Clear();
        #region 排序(插入排序比较少)
        // Ranks are recomputed at most once per rankSortIntervel second, not every frame.
        if (Time.time - sortDelayCal > rankSortIntervel)
        {
            // BicycleDistanceCompare orders by distance descending, so rank 0 is the farthest
            // rider and the UI shows rank + 1.
            sortListBicycleVOList.Sort(new BicycleDistanceCompare());
            for (int i = 0; i < sortListBicycleVOList.Count; i++)
            {
                sortListBicycleVOList[i].rank = i;
            }
            sortDelayCal = Time.time;
        }
        #endregion

        #region 设置速度信息
        //设置速度信息
        for (int i = 0; i < bicycleVOList.Count; i++)
        {
            BicycleVO bicycleVO = bicycleVOList[i];


            if (isTest)
            {
                bicycleVO.Speed = 6.65f;
            }

            // Only riders with a matching info panel get one written; riders beyond that still
            // move.
            if (i < PlayerInfoList.Count)
            {
				PlayerInfoList[i].Name = string.Empty +bicycleVO.machineName+" "+ bicycleVO.playerName;
                PlayerInfoList[i].Speed = bicycleVO.Speed;
                PlayerInfoList[i].ForceLeft = bicycleVO.forceLeft;
                PlayerInfoList[i].ForceRight = bicycleVO.forceRight;
                // distance is divided by 3600 for display; e.g. 7200 shows as "2.00 km".
                PlayerInfoList[i].DistanceTxt = (bicycleVO.distance/3600f).ToString("0.00") + " km";
                PlayerInfoList[i].CalorieTxt = bicycleVO.calories.ToString("0.00") + " kcal";
                PlayerInfoList[i].Rank = bicycleVO.rank + 1;
            }

            //身体偏移
            float force = Math.Abs(bicycleVO.forceRight) - Math.Abs(bicycleVO.forceLeft);
            bicycleVO.body.localRotation = Quaternion.Euler(0, 180, force);
            // While scaleSpeed is positive it changes by decScaleSpeed times a factor chosen by
            // Speed: 2.5 above 10, 2 from 8, 1 from 6, and 1/3 below 6. E.g. Speed 9 uses 2.
            // Otherwise Speed itself is set to 0.
            if (bicycleVO.scaleSpeed > 0)
            {
                if (bicycleVO.Speed >10)
                {
					bicycleVO.scaleSpeed += bicycleVO.decScaleSpeed*2.5f;
                }else
					if (bicycleVO.Speed >= 8)
				{
					bicycleVO.scaleSpeed += bicycleVO.decScaleSpeed*2;
				}else
				if (bicycleVO.Speed >= 6)
				{
					bicycleVO.scaleSpeed += bicycleVO.decScaleSpeed/1;
				}
				else
				{
					bicycleVO.scaleSpeed += bicycleVO.decScaleSpeed/3;
				}
            }
            else
            {
                bicycleVO.Speed = 0;
            }

            // The head label ends up as the player name alone, replaced by the machine name when
            // one is set. It becomes machine name, a line break and player name when both are set
            // and the player name is not a single space.
            if (bicycleVO.playerName != null && bicycleVO.playerName != string.Empty)
            {
                playerHeadTxtList[i].text = bicycleVO.playerName;
            }
            //以给定时间内的名字为准 子弹机和玩家匹配
            if (bicycleVO.machineName != null && bicycleVO.machineName != string.Empty)
            {
                playerHeadTxtList[i].text = bicycleVO.machineName;
				if (bicycleVO.playerName != string.Empty && bicycleVO.playerName != " ") {
					playerHeadTxtList [i].text = bicycleVO.machineName +"\n"+ bicycleVO.playerName;
				}
            }
            // Distance integrates scaleSpeed divided by BicycleVO.speedBelt over frame time, not
            // Speed.
            bicycleVO.distance += bicycleVO.scaleSpeed / BicycleVO.speedBelt * Time.deltaTime;
            // The main UI shows only the focused rider, with the same km conversion and rank + 1
            // as the panels.
            if (i == curPlayer)
            {
                MainUI_Name.text = bicycleVO.machineName + " " + bicycleVO.playerName;
                MainUI_Speed.text = bicycleVO.Speed.ToString("0.00") + " km/h";
                MainUI_Calorie.text = bicycleVO.calories.ToString("0.00") + " kcal";
                MainUI_Distance.text = (bicycleVO.distance/3600f).ToString("0.00") + " km";
                MingciTxt.text = " " + (bicycleVO.rank + 1);
            }

            // The layer 0 state decides what happens. In RideLoop, a scaleSpeed under 0.04
            // requests state 0 at normal playback. Otherwise the speed parameter follows Speed,
            // and playback runs at 1 below scaleSpeed 2 and at 2.6 from 2 up.
            if (bicycleVO.animator.GetCurrentAnimatorStateInfo(0).IsName("RideLoop"))
            {
                if (bicycleVO.scaleSpeed < 0.04f)
                {
                    bicycleVO.animator.SetInteger("state", 0);
                    bicycleVO.animator.speed = 1;
                }
                else
                {
                    bicycleVO.animator.SetFloat("speed", bicycleVO.Speed);
                    if (bicycleVO.scaleSpeed < 2)
                        bicycleVO.animator.speed = 1;
                    else
                        bicycleVO.animator.speed = 2.6f;
                }
            }
            else if (bicycleVO.animator.GetCurrentAnimatorStateInfo(0).IsName("OnBicycle_01_Idle"))
            {
                // From idle, a scaleSpeed above 0.04 requests state 1, plays at scaleSpeed, and
                // sets the shared readed flag.
                if (bicycleVO.scaleSpeed > 0.04f)
                {
                    bicycleVO.animator.SetInteger("state", 1);
                    bicycleVO.animator.speed = bicycleVO.scaleSpeed;
                    readed = true;
                }
            }
            else
            {
                // In any other state, the animator is sent state 0.
                bicycleVO.animator.SetInteger("state", 0);
            }
            // readed is one flag for all bikes, so once any bike starts riding, every bike's tween
            // moves at its scaleSpeed when that exceeds 0.02. Below that, or before the flag is
            // set, tweens stay at 0.
            if (readed)
            {
				if (bicycleVO.scaleSpeed > 0.02f)
				{
					bicycleVO.tween.timeScale = bicycleVO.scaleSpeed;
				}
				else
				{
					bicycleVO.tween.timeScale = 0;
				}
			}
			else
			{
				bicycleVO.tween.timeScale = 0;
			}
            #endregion
            // A rider that crossed above 3 (isAppear) and stays there accumulates runTime. After
            // BicycleVO.Change_Time seconds the camera moves to it and isAppear clears, so this
            // fires once per crossing.
            if (bicycleVO.Speed > Change_Focus_Value)
            {
                if (bicycleVO.isAppear)
                {
                    bicycleVO.runTime += Time.deltaTime;
                    if (bicycleVO.runTime > BicycleVO.Change_Time)
                    {
                        if (curPlayer != bicycleVO.ID)
                            ChangeFocus(bicycleVO.ID);
                        bicycleVO.runTime = 0;
                        bicycleVO.isAppear = false;
                    }
                }
                else
                {
                    // Without isAppear, time above 3 does not count toward a switch.
                    bicycleVO.runTime = 0;
                }
            }
            else
            {
                // Dropping to 3 or below cancels both the timer and the pending appearance.
                bicycleVO.runTime = 0;
                bicycleVO.isAppear = false;
            }
        }
        // Counts continuous seconds the focused rider has had Speed at or below 0; any positive
        // Speed resets it.
        if (bicycleVOList[curPlayer].Speed <= 0)
        {
            stopTime += Time.deltaTime;
        }
        else
        {
            stopTime = 0;
        }
        // Reaching Stop_Long_Time restarts the count and adds one to isStop_Count.
        if (stopTime >= Stop_Long_Time)
        {
            stopTime = 0;
            isStop_Count++;
        }
        // Releasing the right mouse button, nextPlayerTime seconds on one rider, or isStop_Count
        // above 1 starts a search for the next rider.
        if (Input.GetMouseButtonUp(1) || Time.time - timeCal > nextPlayerTime || isStop_Count > 1)
        {
            // Checks each rider once, starting after curPlayer and wrapping; e.g. with 4 riders
            // and curPlayer 2 the order is 3, 0, 1, 2. It focuses the first rider with a positive
            // scaleSpeed. If none qualify, focus and timeCal stay unchanged, so a timeout keeps
            // retrying every frame.
            for (int number = 0, i = curPlayer + 1; number < bicycleVOList.Count; number++)
            {
                if (i >= bicycleVOList.Count)
                {
                    i = 0;
                }
                BicycleVO bicycleVO = bicycleVOList[i];
                if (bicycleVO.scaleSpeed > 0)
                {
                    curPlayer = i;
                    ChangeFocus(curPlayer);
                    break;
                }
                i++;
            }
        }
    }

    private void IfPressKey()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            PreExit();
        }
    }

    #region xy元素的添加和删除损坏退出其他
    /// <summary>
    /// Toggles the close panel and pauses by setting Time.timeScale to 0. That also stops Time.time
    /// and Time.deltaTime, so timers, distance and stop counting freeze until a second call closes
    /// the panel.
    /// </summary>
    public void PreExit()
    {
        if (closePanel.gameObject.activeSelf)
        {
            Time.timeScale = 1;
            closePanel.SetActive(false);
        }
        else
        {
            Time.timeScale = 0;
            closePanel.SetActive(true);
        }
    }

    public void Quit()
    {
        // Quits directly without the panel; OnApplicationQuit then closes the UDP connection.
        Application.Quit();
    }
    void OnApplicationQuit()
    {
        UDPManager.GetInstance().UDPClose();
    }
    #endregion
    /// <summary>
    /// Seconds the focused rider must stay stopped before a stop is counted.
    /// </summary>
    static float Stop_Long_Time = 3;
}
/// <summary>
/// Sorts BicycleVOs by distance, largest first: comparing B to A reverses the usual order, so
/// distances 5 and 9 sort as 9, 5.
/// </summary>
internal class BicycleDistanceCompare : IComparer<BicycleVO>
{
    public int Compare(BicycleVO A, BicycleVO B)
    {
        return B.distance.CompareTo(A.distance);
    }
}
