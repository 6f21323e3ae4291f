/////////////////////////////////////////////////////////////////////////
// Tool1Lib.cs - Test Tool Code Library                                //
// ver 1.0                                                             //
/////////////////////////////////////////////////////////////////////////
/*
Module Operations: 
===================
This module provides a test tool code library.
There is really nothing here.
This is only an example. Please put your codes here.

Public Interface:
=================
Tool1Lib();
Message dispatch(Message msg);
*/


using System;
using System.IO;
using System.Net;
using System.Net.Sockets;


namespace ADAM_Executive_Prototype
{
    public class Tool1Lib:AWrapper
    {
        /// <summary>
        /// Static, so the count is shared by every Tool1Lib instance, and each constructor call
        /// resets it to zero.
        /// </summary>
        private static int count;

    /*----< constructor >--------------------------------------------*/

        public Tool1Lib()
        {
            Console.Write("\n  Tool1Lib starting");
            // Start runs before name, type and count are assigned, so any work it does sees their
            // earlier values.
            base.Start();
            name = "Tool1";
            type = "Lib";
            count = 0;
        }
     
    /*----< Output a message indication shutting down >--------------*/

        public override void Dispose()
        {
            Console.Write("\n  Tool1Lib shutting down\n\n");
            base.Dispose();
        }

    /*----< Client calls this for every message received >-----------*/
    /*
     * In this sample implementation, this function only display the
     * received message and replace the message body, and send the
     * message back to its source.
     *
     * Users should implement their own dispatch function
     */

        protected override Message dispatch(Message msg)
        {
            Console.Write("\n  received message: {0} from {1}",msg.body,msg.source);
            // The count is read before the increment, so the first reply is numbered #0, the
            // second #1.
            msg.body = "Lib received message #" + count.ToString() + ":\r\n" + msg.body;
            ++count;
            // Swapping source and destination addresses the reply back to the sender.
            msg = msg.swap(msg);
            base.PostRemoteMessage(msg);
            // Returning null means the reply goes out only through PostRemoteMessage.
            return null;
        }

    /*----< global variables >------------------------------------------*/
    /*
     * The setters store into 'name_' and 'type_', which are defined in
     * the parent class AWrapper.
     */

        public string name
        {
            // The getter always returns the literal, whatever was stored through the setter into
            // name_.
            get { return "Tool1"; }
            set { name_ = value; }
        }

        public string type
        {
            get { return "Lib"; }
            set { type_ = value; }
        }

        /// <summary>
        /// Self-test: sends each line read from standard input to the library as a message body,
        /// and prints the body of each reply, received on MBUI's port 2048.
        /// </summary>
        private static void Main(string[] args)
        {
            Console.Write("\n  Test Tool1Lib ");
            Console.Write("\n ===============\n");
            TcpListener replies = new TcpListener(IPAddress.Loopback, 2048);
            replies.Start();
            using (Tool1Lib lib = new Tool1Lib())
            {
                Message msg = new Message("MBUI", "MBLIB", "");
                msg.saddr = "localhost";
                msg.sport = "2048";
                msg.daddr = "localhost";
                msg.dport = AWrapper.port.ToString();
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    msg.body = line;
                    lib.PostRemoteMessage(msg);
                    using (TcpClient client = replies.AcceptTcpClient())
                    using (StreamReader reader = new StreamReader(client.GetStream()))
                        Console.Write("\n  reply: {0}", new Message(reader.ReadToEnd()).body);
                }
            }
            replies.Stop();
        }
    }
}
