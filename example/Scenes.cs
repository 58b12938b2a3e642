// Each scene's objects, built in code as the scene would hold them.
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class Host
{
    /// <summary>A closed rectangle round the track in lane i.</summary>
    static List<Vector3> Track(int lane)
    {
        // Lane 0 gives x 10 and z 30, corners (-10,0,-30), (10,0,-30), (10,0,30), (-10,0,30); each
        // lane adds 2 on each side. The first corner is not repeated, as isClosedPath closes the
        // loop.
        float x = 10 + 2 * lane, z = 30 + 2 * lane;
        return new List<Vector3> { new Vector3(-x, 0, -z), new Vector3(x, 0, -z), new Vector3(x, 0, z), new Vector3(-x, 0, z) };
    }

    /// <summary>The riders' controller.</summary>
    static void RiderController(Animator animator)
    {
        // Starts idle; SetInteger("state", 1) moves to RideLoop and 0 back to idle, and any other
        // value leaves the state as it is.
        animator.state = "OnBicycle_01_Idle";
        animator.transitions["state=1"] = "RideLoop";
        animator.transitions["state=0"] = "OnBicycle_01_Idle";
    }

    /// <summary>
    /// Asking for RectTransform makes the object's transform a RectTransform, as on UI objects.
    /// </summary>
    Text Text(string name, Transform parent)
    {
        return Add(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
    }

    Button Button(string name, Transform parent)
    {
        return Add(name, parent, typeof(RectTransform), typeof(Button)).GetComponent<Button>();
    }

    public static Host BuildMain(bool isTest)
    {
        Host host = new Host();
        // Main is added first, so its Awake and Start run before those of Song and Turned.
        Main main = host.Script<Main>(host.Add("Main", null));
        main.isTest = isTest;
        // One camera is shared: Main uses it and Screen prints where it sits.
        main.curCamera = host.camera = host.Add("Camera", null, typeof(Camera)).GetComponent<Camera>();
        Transform canvas = host.Add("Canvas", null, typeof(RectTransform)).transform;
        for (int i = 0; i < 4; i++)
        {
            GameObject rider = host.Add("Rider" + i, null);
            DOTweenPath path = rider.AddComponent<DOTweenPath>();
            path.wps = Track(i);
            // Duration 100 s per lap; loops -1 repeats the path endlessly.
            path.duration = 100;
            path.loops = -1;
            path.isClosedPath = true;
            // The Animator sits on a Body child, with the head text under it.
            GameObject body = host.Add("Body", rider.transform, typeof(Animator));
            RiderController(body.GetComponent<Animator>());
            // All four lists are filled in the same loop, so index i means rider i in each.
            main.playerHeadTxtList.Add(host.Text("Head", body.transform));
            main.bicycleGOList.Add(rider);
            host.riders.Add(rider);

            Transform info = host.Add("PlayerInfo" + i, canvas, typeof(RectTransform)).transform;
            // Five named texts and a button under each PlayerInfo, found later by name.
            foreach (string field in new[] { "rank", "name", "speed", "distance", "calorie" }) host.Text(field, info);
            host.Button("Button", info);
            main.playerInfoGOList.Add(info.gameObject);
            main.playerViewGOList.Add(host.Add("PlayerView" + i, canvas, typeof(RectTransform)));
        }
        main.MainUI_Name = host.Text("MainUI_Name", canvas);
        main.MainUI_Speed = host.Text("MainUI_Speed", canvas);
        main.MainUI_Calorie = host.Text("MainUI_Calorie", canvas);
        main.MainUI_Distance = host.Text("MainUI_Distance", canvas);
        main.MingciTxt = host.Text("MingciTxt", canvas);

        main.closePanel = host.Add("ClosePanel", canvas, typeof(RectTransform));
        main.closeTips = host.Text("closeTips", main.closePanel.transform);
        main.closeTips.text = "退出?";
        Button yes = host.Button("Yes", main.closePanel.transform);
        // Yes calls main.Quit, No calls main.PreExit.
        yes.onClick.AddListener(main.Quit);
        main.closeYes = host.Text("closeYes", yes.transform);
        main.closeYes.text = "是";
        Button no = host.Button("No", main.closePanel.transform);
        no.onClick.AddListener(main.PreExit);
        main.closeNo = host.Text("closeNo", no.transform);
        main.closeNo.text = "否";

        // Added after Main, so its Awake and Start follow Main's; both buttons call the same
        // SwapSongState.
        SongControl song = host.Script<SongControl>(host.Add("Song", null));
        song.audioClipList.Add(new AudioClip { name = "song0" });
        song.audioClipList.Add(new AudioClip { name = "song1" });
        song.playMusicBtn = host.Button("playMusicBtn", canvas);
        song.stopMusicBtn = host.Button("stopMusicBtn", canvas);
        song.playMusicBtn.onClick.AddListener(song.SwapSongState);
        song.stopMusicBtn.onClick.AddListener(song.SwapSongState);

        host.turned = host.Add("Turned", null);
        // Screen prints this object's rotation each time.
        host.Script<RotateY>(host.turned);
        return host;
    }

    /// <summary>The riders of Main1 and Main2, the Animator on the rider and a Text under it; returns prePath.</summary>
    DOTweenPath Riders(List<GameObject> bicycleList)
    {
        for (int i = 0; i < 4; i++)
        {
            // Here the Animator is on the rider itself, not on a Body child; Screen's search finds
            // it either way.
            GameObject rider = Add("Rider" + i, null, typeof(Animator));
            RiderController(rider.GetComponent<Animator>());
            Text("Label", rider.transform);
            bicycleList.Add(rider);
            riders.Add(rider);
        }
        // Its own root object, holding only the lane-0 corners; the other path settings keep their
        // defaults.
        DOTweenPath prePath = Add("prePath", null).AddComponent<DOTweenPath>();
        prePath.wps = Track(0);
        return prePath;
    }

    public static Host BuildMain1()
    {
        Host host = new Host();
        Main1 main1 = host.Script<Main1>(host.Add("Main1", null));
        main1.prePath = host.Riders(main1.bicycleList);
        main1.curCamera = host.camera = host.Add("Camera", null, typeof(Camera)).GetComponent<Camera>();
        // Made without Add, so it is in no root list: Find and Screen reach it only once it or a
        // copy sits under a root object.
        GameObject head = new GameObject("head", typeof(RectTransform), typeof(Button), typeof(Outline), typeof(Image));
        head.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
        new GameObject("name", typeof(RectTransform), typeof(Text)).transform.parent = head.transform;
        main1.headPreb = head;
        main1.headGroup = host.Add("headGroup", host.Add("Canvas", null, typeof(RectTransform)).transform, typeof(RectTransform));
        main1.headSpriteList = new List<Sprite>();
        // Sprites head0 to head3; Screen prints an image's sprite name.
        for (int i = 0; i < 4; i++) main1.headSpriteList.Add(new Sprite { name = "head" + i });
        return host;
    }

    public static Host BuildMain2()
    {
        Host host = new Host();
        Main2 main2 = host.Script<Main2>(host.Add("Main2", null));
        // Main2 gets no camera, so Screen prints no camera line.
        main2.prePath = host.Riders(main2.bicycleList);
        return host;
    }
}
