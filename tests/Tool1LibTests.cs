/////////////////////////////////////////////////////////////////////////
// Tool1LibTests.cs - Tests of Tool1Lib and AWrapper over loopback TCP //
/////////////////////////////////////////////////////////////////////////

using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;
using ADAM_Executive_Prototype;

public class Tool1LibTests : System.IDisposable
{
    /// <summary>
    /// Receives the replies that the library posts back; port 0 lets the system choose a free port.
    /// </summary>
    TcpListener replies = new TcpListener(IPAddress.Loopback, 0);

    public Tool1LibTests()
    {
        // Set before any library is built, because Start reads the static port when the
        // constructor calls it.
        AWrapper.port = freePort();
        replies.Start();
    }

    public void Dispose()
    {
        replies.Stop();
    }

    /// <summary>
    /// Binds to port 0, reads the port the system assigned and releases it, so nothing listens on
    /// that port when it returns.
    /// </summary>
    static int freePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    Message toLib(string body)
    {
        Message msg = new Message("Test", "Tool1", body);
        msg.saddr = "localhost";
        // A reply goes to the sender's address and port, so pointing sport at replies makes the
        // reply arrive here.
        msg.sport = ((IPEndPoint)replies.LocalEndpoint).Port.ToString();
        msg.daddr = "localhost";
        msg.dport = AWrapper.port.ToString();
        return msg;
    }

    Message receive()
    {
        Task<TcpClient> accepted = replies.AcceptTcpClientAsync();
        // Waits up to 5000 ms for the library to connect; ReadToEnd then reads until the poster
        // closes its stream.
        Assert.True(accepted.Wait(5000), "no reply");
        using (TcpClient client = accepted.Result)
        using (StreamReader reader = new StreamReader(client.GetStream()))
            return new Message(reader.ReadToEnd());
    }

    class Echo : AWrapper
    {
        public Echo() { Start(); }
        /// <summary>
        /// Returns the received message swapped, and AWrapper posts it because it is not null.
        /// </summary>
        protected override Message dispatch(Message msg) { return msg.swap(msg); }
    }

    [Fact]
    public void AnswersEachMessageToItsSenderNumberedFromZero()
    {
        using (Tool1Lib lib = new Tool1Lib())
        {
            string[] bodies = { "first", "second" };
            // Each new Tool1Lib numbers from zero, so the first reply is expected to be "Lib
            // received message #0:", a line break, then "first".
            for (int i = 0; i < bodies.Length; ++i)
            {
                Message sent = toLib(bodies[i]);
                lib.PostRemoteMessage(sent);
                Message reply = receive();
                Assert.Equal("Lib received message #" + i + ":\r\n" + bodies[i], reply.body);
                Assert.Equal(new[] { "Tool1", "Test", sent.saddr, sent.sport },
                    new[] { reply.source, reply.destin, reply.daddr, reply.dport });
            }
        }
    }

    [Fact]
    public void GoesOnReceivingAfterUnreadableOrUndeliverableMessages()
    {
        using (Tool1Lib lib = new Tool1Lib())
        {
            // This raw text is no message, so the receiver's parse fails; the receiver logs the
            // error and goes on accepting.
            using (TcpClient client = new TcpClient("localhost", AWrapper.port))
            using (StreamWriter writer = new StreamWriter(client.GetStream()))
                writer.Write("not xml");
            Message lost = toLib("lost");
            // Nothing listens on this sport, so posting the reply fails. The unreadable text was
            // never numbered, so "lost" is #0 and "after" is #1.
            lost.sport = freePort().ToString();
            lib.PostRemoteMessage(lost);
            lib.PostRemoteMessage(toLib("after"));
            Assert.Equal("Lib received message #1:\r\nafter", receive().body);
        }
    }

    [Fact]
    public void PostsWhatDispatchReturns()
    {
        using (Echo echo = new Echo())
        {
            echo.PostRemoteMessage(toLib("echo"));
            Assert.Equal("echo", receive().body);
        }
    }
}
