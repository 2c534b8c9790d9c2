using System.Net.Sockets;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// TCP client on a background thread. Coroutines are queued in socketQue and started from Update,
/// since the socket thread cannot start them itself.
/// </summary>
public class SocketClient : MonoBehaviour
{

    Socket clientSocket;
    byte[] msg = new byte[2048];
    Thread Socket_Thread;
    bool Socket_Thread_Flag = false;

    public enum SocketCoroutine {
        Chaser,
        Reconnect,
    }
    System.Collections.IEnumerator socketChaser;

    Queue<SocketCoroutine> socketQue = new Queue<SocketCoroutine>();

    private void Update()
    {
        // The socket thread queues too, so the queue is only touched under its lock.
        lock (socketQue)
        if (socketQue.Count > 0)
        {
            // One queued request is handled each frame.
            var tempCoroutine = socketQue.Dequeue();
            if(tempCoroutine == SocketCoroutine.Chaser)
            {
                socketChaser = SocketChaser();
                StartCoroutine(socketChaser);
            }
            if(tempCoroutine == SocketCoroutine.Reconnect)
            {
                StartCoroutine(SocketReconncet());
            }
        }
    }
    private static SocketClient current = null;
    private static GameObject container;

    public static void create()
    {
        if (current == null)
        {
            container = new GameObject();
            container.name = "socketClinet";
            current = container.AddComponent(typeof(SocketClient)) as SocketClient;
        }
    }

    public static SocketClient Instance
    {
        get
        {
            if (current == null)
            {
                container = new GameObject();
                container.name = "SocketClient";
                current = container.AddComponent(typeof(SocketClient)) as SocketClient;
            }
            return current;
        }
    }

    /// <summary>
    /// The first call starts the receive thread and connects. Later calls only send while that
    /// thread is running.
    /// </summary>
    public void threadStart(string jsonStr)
    {
        if (Socket_Thread_Flag == true)
        {
            sendGameStyle(jsonStr);
        }
        else if (Socket_Thread_Flag == false)
        {
            Socket_Thread = new Thread(() => {
                tcpipStart(jsonStr);
            });
            Socket_Thread_Flag = true;
            Socket_Thread.Start();
        }
    }

    void tcpipStart(string jsonStr)
    {
        try
        {
            if (clientSocket == null)
            {
                clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Connect blocks the socket thread. The watchdog is queued only once, the first
                // time a connection is made.
                clientSocket.Connect("game-server.example", 9000);
                if (socketChaser == null)
                {
                    lock (socketQue) socketQue.Enqueue(SocketCoroutine.Chaser);
                }
            }

            if (clientSocket == null)
            {
                Debug.Log("null Socket\n");
                return;
            }

            sendGameStyle(jsonStr);

            Debug.Log("start tcpip\n");
            NetworkStream networkStream = new NetworkStream(clientSocket);
            // One decoder for the connection keeps a character split across two reads whole.
            Decoder decoder = Encoding.Default.GetDecoder();
            while (Socket_Thread_Flag == true)
            {
                Debug.Log("socket receive\n");
                
                try
                {
                    // Each read is handed on as a string, up to 2048 bytes. One read may hold part
                    // of a message or several messages, so SetBuffer gets raw chunks.
                    int numberOfBytesRead = networkStream.Read(msg, 0, msg.Length);
                    if (numberOfBytesRead != 0)
                    {
                        Debug.Log("response comming " + numberOfBytesRead + "\n");
                        char[] chars = new char[decoder.GetCharCount(msg, 0, numberOfBytesRead)];
                        decoder.GetChars(msg, 0, numberOfBytesRead, chars, 0);
                        string str = new string(chars);
                        GameManager.instance.SetBuffer(str);
                        Debug.Log("Socket Coming : " + str);
                    }
                    else
                    {
                        // A read of 0 bytes means the server closed the connection: drop it and
                        // queue the reconnect, as for a read error.
                        Out();
                    }
                }
                catch (ThreadAbortException)
                {
                    // Out's abort of this thread ends it here. A second Out could come after the
                    // reconnect has started the next thread, and would drop that one.
                }
                catch
                {
                    // Any read error tears down the socket and queues a reconnect. The flag
                    // becomes false and the loop ends.
                    Out();
                }
            }
        }
        catch (SocketException socketException)
        {
            Debug.Log("socket exception" + socketException);
            // A first connection that cannot be made gets the watchdog and the reconnect, which
            // retries it as it does a lost one. Later failures are the reconnect's own.
            if (Socket_Thread_Flag == true && socketChaser == null)
            {
                lock (socketQue)
                {
                    socketQue.Enqueue(SocketCoroutine.Chaser);
                    socketQue.Enqueue(SocketCoroutine.Reconnect);
                }
            }
        }
    }

    public void sendGameStyle(string jsonStr)
    {
        bool isRight = false;
       
        // Loops only while the stream cannot be written to. Every failure calls Out and leaves the
        // loop.
        while (isRight == false)
        {
            try
            {
                Debug.Log("try tcpip Socket\n");
                Debug.LogWarning(clientSocket.Connected);
                if (!clientSocket.Connected)
                {
                    Out();
                    break;
                }

                NetworkStream networkStream = new NetworkStream(clientSocket);
                if (networkStream.CanWrite)
                {
                    string strSendMsg = jsonStr;
                    Byte[] sendBytes = Encoding.Default.GetBytes(strSendMsg);
                    Debug.Log("Send SOCKET : " + strSendMsg);
                    networkStream.Write(sendBytes, 0, sendBytes.Length);
                    isRight = true;
                }
            }
            catch
            {
                Debug.Log("ERROR Send Socket Failed");
                Out();
                break;
            }
        }
    }

    /// <summary>
    /// Checks the connection every 5 seconds while it is up. Once it is down, frame time adds up
    /// across every second frame, so els grows at about half real time, and after 10 ERRORSHOOTING
    /// is called each pass. A connection that comes back starts els again.
    /// </summary>
    System.Collections.IEnumerator SocketChaser()
    {
        float els = 0;
        float time = 10;
        while (true)
        {
            while (clientSocket != null && clientSocket.Connected)
            {
                els = 0;
                Debug.Log("Socket Good");
                yield return new WaitForSeconds(5f);
            }
            if (clientSocket != null)
            {
                if (!clientSocket.Connected)
                    els += Time.deltaTime;
            }
            else if (clientSocket == null)
            {
                els += Time.deltaTime;
            }
            if (els > time)
            {
                GameManager.instance.ERRORSHOOTING();
            }
            yield return null;
            yield return null;
        }
    }

    /// <summary>
    /// Asks GameManager to reconnect while there is no socket, closes a dead socket after 3
    /// seconds, and stops once a connected socket appears.
    /// </summary>
    System.Collections.IEnumerator SocketReconncet()
    {
        GameManager.instance.WifiCheckStart();
        while (true)
        {
            Debug.Log("Try ReConnect");
            if (clientSocket == null)
            {
                Debug.Log("Socket Reconnect Start");
                GameManager.instance.socketFunction.Invoke();
            }
            else if (clientSocket != null && !clientSocket.Connected)
            {
                yield return new WaitForSeconds(3f);
                Out();
            }
            yield return new WaitForSeconds(5f);
            if (clientSocket != null && clientSocket.Connected)
            {
                break;
            }
        }
        GameManager.instance.WifiCheckEnd();
        yield return null;
    }

    /// <summary>
    /// Only acts while the thread flag is set, so repeated calls queue a single reconnect. The flag
    /// is cleared first: closing the socket ends the socket thread's read, which calls Out again,
    /// and this can run on the socket thread itself.
    /// </summary>
    public void Out()
    {
        if (Socket_Thread_Flag == true)
        {
            Debug.Log("Out Okay");
            Socket_Thread_Flag = false;
            // A send can come before the socket thread has made the socket.
            if (clientSocket != null)
                clientSocket.Close();
            clientSocket = null;
            lock (socketQue) socketQue.Enqueue(SocketCoroutine.Reconnect);
            Socket_Thread.Abort();
        }
    }
    
    private void OnApplicationQuit()
    {
        if (Socket_Thread_Flag == true)
        {
            Debug.Log("AppleQUIT");
            Socket_Thread_Flag = false;
            Socket_Thread.Abort();
            clientSocket.Close();
        }
    }
}
