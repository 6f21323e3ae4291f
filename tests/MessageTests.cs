/////////////////////////////////////////////////////////////////////////
// MessageTests.cs - Tests of Message: XML round trip, copies, replies //
/////////////////////////////////////////////////////////////////////////

using Xunit;
using ADAM_Executive_Prototype;

// Message.indented, Tool1Lib's count and AWrapper.port are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MessageTests
{
    static Message full()
    {
        // The body holds <, >, & and quotes, which XML must escape, so the round trip checks that
        // the exact text comes back.
        Message msg = new Message("MBUI", "MBLIB", "a <b> & \"c\"");
        msg.saddr = "localhost";
        msg.sport = "2048";
        msg.daddr = "127.0.0.1";
        msg.dport = "2049";
        return msg;
    }

    [Fact]
    public void RoundTripKeepsEveryFieldAndReadsMissingPartsAsEmpty()
    {
        // Runs the round trip under both settings of the static indented switch, so parsing is
        // expected not to depend on the layout.
        foreach (bool form in new[] { false, true })
        {
            Message.indented(form);
            Message sent = full();
            Message back = new Message(sent.ToString());
            Assert.Equal(new[] { "MBUI", "localhost", "2048", "MBLIB", "127.0.0.1", "2049", "a <b> & \"c\"" },
                new[] { back.source, back.saddr, back.sport, back.destin, back.daddr, back.dport, back.body });
        }
        // Sets the shared static switch back to false, because later tests run in the same
        // process.
        Message.indented(false);
        Assert.Equal("", new Message(new Message("MBUI", "MBLIB", "").ToString()).body);
        // Hand-written XML with only source and body, so every absent part is expected to read as
        // an empty string.
        Message part = new Message("<msg><source type=\"MBUI\" /><body>hi</body></msg>");
        Assert.Equal(new[] { "MBUI", "", "", "", "", "", "hi" },
            new[] { part.source, part.saddr, part.sport, part.destin, part.daddr, part.dport, part.body });
    }

    [Fact]
    public void SwapAddressesTheReplyAndCopyAndReuseKeepWhatTheyShould()
    {
        Message msg = full();
        // Expected to exchange names, addresses and ports as pairs, so MBUI at localhost:2048
        // becomes the destination, and the body is kept.
        Message reply = new Message().swap(msg);
        Assert.Equal(new[] { "MBLIB", "127.0.0.1", "2049", "MBUI", "localhost", "2048", msg.body },
            new[] { reply.source, reply.saddr, reply.sport, reply.destin, reply.daddr, reply.dport, reply.body });

        Message copy = msg.copy();
        copy.daddr = "elsewhere";
        copy.body = "changed";
        // Changes to the copy must not reach the original, whose text still equals a freshly built
        // full message.
        Assert.Equal(full().ToString(), msg.ToString());
        Assert.Equal("2049", copy.dport);

        // reuse is expected to replace source, destination and body and to keep both addresses and
        // ports.
        msg.reuse("Tool1", "MBUI", "new");
        Assert.Equal(new[] { "Tool1", "localhost", "2048", "MBUI", "127.0.0.1", "2049", "new" },
            new[] { msg.source, msg.saddr, msg.sport, msg.destin, msg.daddr, msg.dport, msg.body });
    }
}
