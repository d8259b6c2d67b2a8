/*
 * Checks that commands written by FormatCplCommand or by Message's serializers read back field for
 * field as JSON and XML, and that the XML reader skips or rejects incomplete messages. The
 * expected sender comes from the Guid attribute the test assembly declares.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

namespace RennoLix.RTX64.Utility.Tests
{
  public class MessageTests
  {
    /// <summary>
    /// FormatCplCommand substitutes this Guid when the sender it is given is null or empty.
    /// </summary>
    static readonly string TestGuid = ((GuidAttribute)typeof(MessageTests).Assembly.GetCustomAttribute(typeof(GuidAttribute))).Value;

    [Fact]
    public void FormatCplCommand_EmptySenderIsCallersGuid_JsonOrXml()
    {
      var json = Utility.Message.FromJson(Utility.FormatCplCommand("Start", "p1", null, "RTX64"));
      Assert.Equal(TestGuid, json.Sender);
      Assert.Equal("Start", json.Command);
      Assert.Equal("p1", json.Parameter);
      Assert.Equal("RTX64", json.Target);

      var xml = Utility.Message.FromXML(Utility.FormatCplCommand("Start", "p1", "", json: false));
      Assert.Equal(TestGuid, xml.Sender);
      Assert.Equal("Start", xml.Command);

      // Leaving the sender out entirely gives an empty sender, not the Guid.
      var plain = Utility.Message.FromJson(Utility.FormatCplCommand("Stop", "p2"));
      Assert.Equal("", plain.Sender);
      Assert.Equal("Stop", plain.Command);
    }

    [Fact]
    public void Message_ReadsBackJsonAndXml()
    {
      var sent = new Utility.Message { Command = "Set", Parameter = "x=1", Sender = "cpl", Target = "svc", SessionId = 7 };
      // ToString is expected to give the same JSON as ToJason, so the loop covers one JSON and one
      // XML text.
      Assert.Equal(sent.ToJason(), sent.ToString());
      foreach (string text in new[] { sent.ToString(), sent.ToXML() })
      {
        var read = new Utility.Message(text);
        Assert.Equal("Set", read.Command);
        Assert.Equal("x=1", read.Parameter);
        Assert.Equal("cpl", read.Sender);
        Assert.Equal("svc", read.Target);
        Assert.Equal(7, read.SessionId);
      }
    }

    [Fact]
    public void FromXML_SkipsMessageWithoutVersion_NullWhenRequiredMissing()
    {
      // The first Message has no Version and is passed over; the second is the one returned.
      var read = Utility.Message.FromXML("<Root><Message><Command>A</Command></Message>"
        + "<Message><Version>2.0.0</Version><Command>B</Command><SessionId>3</SessionId><UserId>u</UserId></Message></Root>");
      Assert.Equal("B", read.Command);
      Assert.Equal(3, read.SessionId);

      // Each of these three lacks one of Command, SessionId or UserId, and each makes FromXML
      // return null.
      Assert.Null(Utility.Message.FromXML("<Message><Version>2.0.0</Version><SessionId>3</SessionId><UserId>u</UserId></Message>"));
      Assert.Null(Utility.Message.FromXML("<Message><Version>2.0.0</Version><Command>B</Command><UserId>u</UserId></Message>"));
      Assert.Null(Utility.Message.FromXML("<Message><Version>2.0.0</Version><Command>B</Command><SessionId>3</SessionId></Message>"));
    }
  }
}
