/////////////////////////////////////////////////////////////////////////
// AWrapper.cs - Base of every Tool Code Library                       //
// ver 1.0                                                             //
/////////////////////////////////////////////////////////////////////////
/*
Module Operations: 
===================
This module provides the base class of every tool code library.
It listens on this machine at port, receives one message on each
connection, hands it to the library's dispatch function, and posts
the message that dispatch returns, if any.

Public Interface:
=================
static int port;
void Start();
void PostRemoteMessage(Message msg);
void Dispose();
*/


using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;


namespace ADAM_Executive_Prototype
{
    public abstract class AWrapper : IDisposable
    {
        protected string name_;
        protected string type_;
        /// <summary>
        /// Static, because Start runs inside the constructor of a library, before anything else
        /// can be set. 2049 is the library's port in Message's self-test.
        /// </summary>
        public static int port = 2049;
        private TcpListener listener;

    /*----< listen on loopback at port and receive on a thread >-----*/

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread receiver = new Thread(receive);
            receiver.IsBackground = true;
            receiver.Start();
        }

    /*----< each connection carries one message, until Dispose >-----*/

        private void receive()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Message msg;
                    using (client)
                    using (StreamReader reader = new StreamReader(client.GetStream()))
                        msg = new Message(reader.ReadToEnd());
                    Message reply = dispatch(msg);
                    if (reply != null)
                        PostRemoteMessage(reply);
                }
                catch (Exception ex)
                {
                    Console.Write("\n  message lost: {0}", ex.Message);
                }
            }
        }

    /*----< the library's answer to each message received >----------*/

        protected abstract Message dispatch(Message msg);

    /*----< send a message to its daddr:dport >----------------------*/

        public void PostRemoteMessage(Message msg)
        {
            using (TcpClient client = new TcpClient(msg.daddr, int.Parse(msg.dport)))
            using (StreamWriter writer = new StreamWriter(client.GetStream()))
                writer.Write(msg.ToString());
        }

    /*----< stop listening, which ends the receiving thread >--------*/

        public virtual void Dispose()
        {
            listener.Stop();
        }
    }
}
