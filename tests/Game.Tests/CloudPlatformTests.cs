/*
 * Drives the cloud-platform scene component end to end against an in-process CloudPlatformServer
 * on a free loopback port, through the session's call commands. Start gives each test its own
 * server with two accounts and a Session pointed at it, and both are disposed when the test ends.
 * The checks read the text the session prints for each command, which includes the request URLs
 * and the JSON returned, and they also read fields the component keeps, such as recordId and
 * resultData.
 */
using System.Net;
using System.Net.Sockets;
using Xunit;

public class CloudPlatformTests
{
    private static int FreePort()
    {
        // Port 0 lets the operating system pick an unused port. The listener is stopped at once so
        // that the server can bind the same number.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private static (CloudPlatformServer, Session) Start()
    {
        int port = FreePort();
        // Accounts are name:password pairs. The OnLogin calls below pass them as two arguments,
        // and alice, listed first, comes back with id "1".
        var server = new CloudPlatformServer(port, new[] { "alice:secret", "bob:pass" });
        server.Start();
        return (server, new Session("http://127.0.0.1:" + port));
    }

    [Fact]
    public void LoginStartsAnExperimentAndUploadsAStep()
    {
        var (server, s) = Start();
        using (server)
        using (s)
        {
            Assert.Contains("\"userInfo\":{\"id\":\"1\",\"userName\":\"alice\"", s.Do("call CloudPlatformSceneComponent OnLogin alice secret"));
            Assert.Contains("/experiment?itemID=1849&subID=0&userAutoid=1&key=YOUR_PLATFORM_KEY", s.Do("call CloudPlatformSceneComponent StartExperiment"));
            Assert.Equal("1", s.Component<CloudPlatformSceneComponent>().recordId);
            string printed = s.Do("call CloudPlatformSceneComponent ExpStep 1 5 操作记录 10");
            // The description travels UTF-8 percent-encoded in the query string, while the JSON
            // echo keeps the raw text.
            Assert.Contains("/expstep?recordid=1&stepnum=1&stepscore=10&stepdesc=%E6%93%8D%E4%BD%9C%E8%AE%B0%E5%BD%95&totalScore=10&mode=3&type=study", printed);
            Assert.Contains("{\"recordid\":\"1\",\"steps\":[{\"stepnum\":\"1\",\"stepscore\":\"10\",\"stepdesc\":\"操作记录\"", printed);
            // An ampersand in the description must not split it: the JSON for step 2 still carries
            // the whole text.
            Assert.Contains("{\"stepnum\":\"2\",\"stepscore\":\"10\",\"stepdesc\":\"加热&保温\"", s.Do("call CloudPlatformSceneComponent ExpStep 2 5 加热&保温 10"));
        }
    }

    [Fact]
    public void AWrongPasswordIsRefused()
    {
        var (server, s) = Start();
        using (server)
        using (s)
        {
            // A wrong password yields a null result, and that null stays in the component's
            // resultData.
            Assert.Contains("OnLogin returned {\"result\":null}", s.Do("call CloudPlatformSceneComponent OnLogin alice wrong"));
            Assert.Null(s.Component<CloudPlatformSceneComponent>().resultData.result);
        }
    }
}
