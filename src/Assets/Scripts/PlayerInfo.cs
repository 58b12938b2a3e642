/*
 * Wraps one rider info panel: it caches five child Text components by name and exposes write-only
 * properties that format values into them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Player info.
/// </summary>
public class PlayerInfo
{
    private Text nameTxt;
    private Text rankTxt;
    private Text speedTxt;
    private Text distanceTxt;
    private Text calorieTxt;
    /// <summary>
    /// The panel needs children named rank, name, speed, distance and calorie; a missing one makes
    /// Find return null and the GetComponent call throw.
    /// </summary>
    public PlayerInfo(GameObject PlayerInfoGo)
    {
        rankTxt = PlayerInfoGo.transform.Find("rank").GetComponent<Text>();
        nameTxt = PlayerInfoGo.transform.Find("name").GetComponent<Text>();
        speedTxt = PlayerInfoGo.transform.Find("speed").GetComponent<Text>();
        distanceTxt = PlayerInfoGo.transform.Find("distance").GetComponent<Text>();
        calorieTxt = PlayerInfoGo.transform.Find("calorie").GetComponent<Text>();
    }

    public int Rank
    {
        set
        {
            // Rank is shown with a leading space; e.g. 3 becomes " 3".
            rankTxt.text = " " + value + "";
        }
    }
    public string Name
    {
        set
        {
            nameTxt.text = value;
        }
    }

    public float Speed
    {
        set
        {
            // Formats with two decimals and no space; e.g. 6.5 becomes "6.50km/h".
            speedTxt.text = value.ToString("0.00") + "km/h";
        }
    }
    /// <summary>
    /// Writes the same Text as Speed, so whichever was set last is shown.
    /// </summary>
    public string SpeedStr
    {
        set
        {
            speedTxt.text = value;
        }
    }
    public float ForceLeft
    {
        set
        {
        }
    }
    public float ForceRight
    {
        set
        {
        }
    }

    public string DistanceTxt
    {
        set
        {
            distanceTxt.text =value;
        }
    }

    public string CalorieTxt
    {
        set
        {
            calorieTxt.text =value;
        }
    }
}
