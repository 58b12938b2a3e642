/*
 * Reads and writes single settings in an XML config file, one element per setting under the root.
 * Each static property forwards to Read_XML_Node or Write_XML_Node with its own element name.
 * Every get therefore loads the file from disk again, and every successful set saves it at once.
 * Reads yield an empty string when the file or element is missing, and writes create missing
 * elements through CreatPathNode before saving.
 */
using UnityEngine;

using System.Xml;
using System.IO;
using System;
using System.Collections.Generic;


public class XMLManager
{
    # region XML相关

    /// <summary>
    /// 游戏配置文件路径，目录为根目录下
    /// </summary>
    public static string GAME_XML_PATH = @"../gameConfig.xml";

    #region Xml内容读取
    //------140506 游戏是否动态界面     
    public static string IfDynamic
    {
        // Values come back as raw strings for callers to parse; an empty string stands for a
        // missing file or element.
        get { return Read_XML_Node("dynamic"); }
        set { Write_XML_Node("dynamic", value); }
    }
    #endregion

    #region Xml内容读取
    public static string IfDebugInfo
    {
        get { return Read_XML_Node("IfDebugInfo"); }
        set { Write_XML_Node("IfDebugInfo", value); }
    }
    #endregion

    #region 用户名         
    /// <summary>
    /// 用户名     
    /// </summary>
    public static string UserName
    {
        get { return Read_XML_Node("UserName"); }
        set { Write_XML_Node("UserName", value); }
    }
    #endregion


    #region 服务器IP         
    public static string Server_IP
    {
        get { return Read_XML_Node("Server_IP"); }
        set { Write_XML_Node("Server_IP", value); }
    }
    #endregion

    #region UDP接收端口         
    public static string UDPPort
    {
        get { return Read_XML_Node("UDPPort"); }
        set { Write_XML_Node("UDPPort", value); }
    }
    #endregion

    #region UDP发送端口         
    public static string UDP_Port
    {
        get { return Read_XML_Node("UDP_Port"); }
        set { Write_XML_Node("UDP_Port", value); }
    }
    #endregion

    #region 难度
    public static string Level
    {
        get { return Read_XML_Node("Level"); }
        set { Write_XML_Node("Level", value); }
    }
    #endregion

    #region 时间
    public static string GameTime
    {
        get { return Read_XML_Node("GameTime"); }
        set { Write_XML_Node("GameTime", value); }
    }
    #endregion

    #region 清排程序持续时间
    public static string ClearRankingListDuration
    {
        get { return Read_XML_Node("ClearRankingListDuration"); }
        set { Write_XML_Node("ClearRankingListDuration", value); }
    }
    #endregion

    #region 鼠标是否可见
    public static string CursorVisible
    {
        get { return Read_XML_Node("CursorVisible"); }
        set { Write_XML_Node("CursorVisible", value); }
    }
    #endregion

    #region 是否英文
    public static string English
    {
        get { return Read_XML_Node("English"); }
        set { Write_XML_Node("English", value); }
    }
    #endregion

    #region 读写相关接口

    /// <summary>
    /// 加载XML文件
    /// </summary>
    public static XmlDocument LoadXML(string xmlURL)//xmlURL游戏路径
    {
        FileInfo info = new FileInfo(xmlURL);
        if (info.Exists)
        {
            XmlDocument xml = new XmlDocument();
            // A null resolver stops the loader from fetching external resources the file refers
            // to, such as DTDs.
            xml.XmlResolver = null;
            xml.Load(xmlURL);
            return xml;
        }
        // A missing file returns null rather than throwing, and both read and write check for
        // this.
        return null;
    }

    /// <summary>
    /// 读取Xml指定节点内容
    /// </summary>
    public static string Read_XML_Node(string nodePath, string xmlURL = null)
    {
        string value = string.Empty;
        string xmlPath;
        // A null or empty xmlURL falls back to the game config path.
        if (xmlURL != null && xmlURL != string.Empty)
        {
            xmlPath = xmlURL;
        }
        else
        {
            xmlPath = GAME_XML_PATH;
        }
        XmlDocument xml = LoadXML(xmlPath);
        if (xml != null)
        {
            XmlNode xn = xml.DocumentElement;
            // nodePath is an XPath evaluated from the root element, so "a/b" finds b inside a;
            // only the first match is used.
            XmlNode xns = xn.SelectSingleNode(nodePath);
            if (xns != null)
            {
                value = xns.InnerText;
            }
        }
        return value;

    }

    //  数值存储
    public static bool Write_XML_Node(string nodePath, string value = "", string xmlURL = null)
    {

        string xmlPath;
        if (xmlURL != null && xmlURL != string.Empty)
        {
            xmlPath = xmlURL;
        }
        else
        {
            xmlPath = GAME_XML_PATH;
        }
        XmlDocument xml = LoadXML(xmlPath);
        if (xml != null)
        {
            XmlNode xn = xml.DocumentElement;
            XmlNode xns = xn.SelectSingleNode(nodePath);
            try
            {
                if (xns == null)
                {
                    // Builds each missing element along the path. Errors here, such as a name that
                    // is not a valid XML name, make the method return false without saving.
                    xns = CreatPathNode(xml, xn, nodePath);
                }
                xns.InnerText = value;
            }
            catch (Exception)
            {
                return false;
            }
            xml.Save(xmlPath);
            return true;
        }
        // False here means the file was not found.
        return false;
    }
    #endregion

    #region Xml节点生成
    //XML节点生成
    public static XmlNode CreatPathNode(XmlDocument xml, XmlNode parent, string xpath)
    {
        // Strips leading and trailing slashes and splits on the rest; e.g. "/A/B/" gives [A, B].
        List<string> xpList = new List<string>(xpath.Trim(new char[] { '/' }).Split(new char[] { '/' }));
        string name = xpList[0];
        // An empty first part means the path is used up, so the element reached so far is the
        // result; an empty path splits to a single empty string.
        if (string.IsNullOrEmpty(name))
        {
            return parent;
        }

        // Reuses an existing child with this name, so repeated writes do not add duplicates.
        XmlNode temp = parent.SelectSingleNode(name);

        if (temp == null)
        {
            temp = parent.AppendChild(xml.CreateElement(name));
        }
        xpList.RemoveAt(0);
        string Xp = string.Join("/", xpList.ToArray());
        // Recurses with the remaining parts: for "A/B" under a root without A, it appends A, then
        // B inside A, and returns B.
        return CreatPathNode(xml, temp, Xp);
    }
    #endregion
    #endregion

}
