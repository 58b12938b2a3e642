/*
 * Receives UDP datagrams on one port through a lazily created shared instance, and sends UTF-8
 * strings either by broadcast or to one address. StartConnect closes any earlier client and
 * thread, then binds a new UdpClient on all interfaces. It hands that client to a background
 * thread, which decodes each datagram as UTF-8 and pushes the string onto dataQueue. The code on
 * other threads that takes strings out of dataQueue shares it with the receive thread.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;

public class UDPManager
{
    # region UDP
    static UDPManager instance = null;

    UdpClient client;
    Thread udpThread;

    int port = 8888;

    /// <summary>
    /// Holds received strings in arrival order; it is wrapped with Queue.Synchronized because the
    /// receive thread enqueues while callers dequeue on other threads.
    /// </summary>
    public Queue dataQueue = Queue.Synchronized(new Queue());

    public UDPManager()
    {

    }

    public static UDPManager GetInstance()
    {
        if (instance == null)
        {
            instance = new UDPManager();
        }
        return instance;
    }

    public void StartConnect(int port = 8888)
    {
        // Releases any earlier socket first so the port can be bound again.
        UDPClose();
        this.port = port;

        try
        {
            client = new UdpClient(new IPEndPoint(IPAddress.Any, port));
            udpThread = new Thread(new ParameterizedThreadStart(ReceiveUdpMsg));
            // A background thread does not keep the process alive when the app quits.
            udpThread.IsBackground = true;
            udpThread.Start(client);
        }
        catch (System.Exception)
        {
        }
    }

    void ReceiveUdpMsg(object obj)
    {
        UdpClient client = obj as UdpClient;
        // Receive overwrites this with the sender's address on each call.
        IPEndPoint ip_end = new IPEndPoint(IPAddress.Any, port);
        bool key = true;
        while (key)
        {
            try
            {
                byte[] data = client.Receive(ref ip_end);
                if (data.Length > 0)
                {
                    string strData = System.Text.Encoding.UTF8.GetString(data);
                    dataQueue.Enqueue(strData);
                }
            }
            catch (System.Exception)
            {
                // Any failure, including Receive throwing once the client is closed, ends the loop
                // and clears the instance's thread and client.
                key = false;
                UDPClose();
            }
        }
    }

    public void UDPClose()
    {
        if (udpThread != null)
        {
            udpThread.Interrupt();
            udpThread.Abort();
        }
        udpThread = null;
        if (client != null)
        {
            try
            {
                client.Close();
            }
            catch (System.Exception)
            {
            }
        }
        client = null;
    }

    /// <summary>
    /// 广播UDP
    /// </summary>
    /// <param name="UDPport"></param>
    /// <param name="str"></param>
    public static void SendUdp(int UDPport, string str)
    {
        try
        {
            // Port 0 lets the system pick a free local port for each send.
            UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
            IPEndPoint pPoint = new IPEndPoint(IPAddress.Parse("255.255.255.255"), UDPport);

            byte[] bff = System.Text.Encoding.UTF8.GetBytes(str);
            client.Send(bff, bff.Length, pPoint);

        }
        catch (System.Exception)
        {

        }
    }

    /// <summary>
    /// 指定IP地址溥UDP
    /// </summary>
    /// <param name="UDPport"></param>
    /// <param name="targetIP"></param>
    /// <param name="str"></param>
    public static void SendUdp(int UDPport, string targetIP, string str)
    {
        try
        {
            UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
            IPEndPoint pPoint = new IPEndPoint(IPAddress.Parse(targetIP), UDPport);

            byte[] bff = System.Text.Encoding.UTF8.GetBytes(str);
            client.Send(bff, bff.Length, pPoint);
        }
        catch (System.Exception)
        {

        }
    }
    #endregion

}
