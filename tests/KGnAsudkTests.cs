using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KGnAsudkBD;
using Xunit;

public class KGnAsudkTests : IDisposable
{
    private readonly int port;
    private ServiceHost host;

    public KGnAsudkTests()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = AppServer.KactusService.Start(port, "ana", "secreto");
    }

    public void Dispose()
    {
        host.Abort();
    }

    private KGnAsudk Connect(string password = "secreto")
    {
        KGnAsudk server = new KGnAsudk();
        server.Set_Appserver("localhost", port.ToString());
        object dataOut;
        string error;
        Assert.Equal(0, server.ProgramLogin(new object[] { "ana", password }, out dataOut, out error));
        return server;
    }

    [Fact]
    public void ProgramLogin_AcceptsGoodPassword_RejectsWrongOne()
    {
        KGnAsudk server = Connect();
        object dataOut;
        string error;
        Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
        Assert.Equal("ana", ((object[])dataOut)[0]);
        Assert.Equal("", error);

        KGnAsudk other = new KGnAsudk();
        other.Set_Appserver("localhost", port.ToString());
        Assert.Equal(1, other.ProgramLogin(new object[] { "ana", "mala" }, out dataOut, out error));
        Assert.Equal("Usuario o clave no validos", error);
    }
}
