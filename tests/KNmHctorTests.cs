using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using RemoteDataBridge;
using Xunit;

/// <summary>The stand-in server of stubs/AppServer under mono, on a free loopback port.</summary>
sealed class StandInServer : IDisposable
{
    public readonly string Port;
    Process process;

    public StandInServer()
    {
        // Port 0 lets the system pick a free loopback port; the listener is stopped at once so
        // that the server process can bind that port, which every later Start of this instance
        // reuses.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        listener.Stop();
        Start("secreto");
    }

    /// <summary>
    /// Also restarts the server on the same port, possibly with another password; the user is
    /// always ana.
    /// </summary>
    public void Start(string password)
    {
        // Walks up from the test output directory until it finds a folder holding stubs, then
        // takes the server build below it.
        var root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
        var exe = Path.Combine(root, "stubs/AppServer/bin/Debug/net48/AppServer.exe");
        process = Process.Start(new ProcessStartInfo("mono", $"{exe} {Port} ana {password}") { RedirectStandardOutput = true });
        // The server prints its line only after host.Open, so this read blocks until calls can be
        // accepted.
        process.StandardOutput.ReadLine();
    }

    public KNmHctor Connect()
    {
        var bridge = new KNmHctor();
        bridge.Set_Appserver("localhost", Port);
        return bridge;
    }

    public KNmHctor LoggedIn()
    {
        var bridge = Connect();
        Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana", "secreto" }, out _, out _));
        return bridge;
    }

    public void Dispose()
    {
        // The restart test runs this more than once on one instance; each run stops the process
        // started most recently.
        process.Kill();
        process.WaitForExit();
    }
}

public class KNmHctorTests
{
    [Fact]
    public void ProgramLoginReturnsTheServersCode()
    {
        using var server = new StandInServer();
        var bridge = server.Connect();
        Assert.Equal(1, bridge.ProgramLogin(new object[] { "ana", "mala" }, out _, out string error));
        Assert.Equal("Usuario o clave incorrectos", error);
        Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana", "secreto" }, out object dataOut, out error));
        Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        // DBNull.Value is not an object[], and the bridge is expected to reject it with a
        // COMException.
        Assert.Throws<COMException>(() => bridge.ProgramLogin(DBNull.Value, out _, out _));
    }

    [Fact]
    public void ProviderDataTravels()
    {
        using var server = new StandInServer();
        var bridge = server.LoggedIn();
        object owner = null;
        // The server returns null here, and the bridge is expected to hand it back as
        // DBNull.Value; three rows are now stored under clientes.
        Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("clientes", new object[] { "a", "b", "c" }, -1, out int errors, ref owner));
        Assert.Equal(0, errors);

        object parameters = DBNull.Value;
        // Count 2 takes the first two of the three rows, and the DBNull.Value in parameters is
        // expected back as an empty string.
        Assert.Equal(new object[] { "a", "b" }, (object[])bridge.AS_GetRecords("clientes", 2, out int recsOut, 0, null, ref parameters, ref owner));
        Assert.Equal(2, recsOut);
        Assert.Equal("", parameters);
        parameters = 5;
        // Count -1 takes every row, so 3.
        Assert.Equal(3, ((object[])bridge.AS_GetRecords("clientes", -1, out recsOut, 0, "", ref parameters, ref owner)).Length);
        Assert.Equal(3, recsOut);

        Assert.Equal("clientes", bridge.AS_GetProviderNames());
        Assert.Equal("clientes", bridge.AS_GetParams("clientes", ref owner));
        Assert.Equal("fila", bridge.AS_RowRequest("clientes", "fila", 0, ref owner));
        // DBNull.Value reaches the server as a one-element array holding an empty string, which
        // AS_DataRequest echoes.
        Assert.Equal(new object[] { "" }, (object[])bridge.AS_DataRequest("clientes", DBNull.Value));

        parameters = null;
        bridge.AS_Execute("clientes", "DELETE", ref parameters, ref owner);
        // AS_Execute puts the number of cleared rows, 3, into Params and leaves the provider
        // empty.
        Assert.Equal(3, parameters);
        Assert.Empty((object[])bridge.AS_GetRecords("clientes", -1, out recsOut, 0, "", ref parameters, ref owner));
    }

    [Fact]
    public void ServerCallsAnswer()
    {
        using var server = new StandInServer();
        var bridge = server.LoggedIn();
        // Generic echoes its input and returns the input's length: DBNull.Value arrives as { "" },
        // so the result is 1.
        Assert.Equal(1, bridge.Generic(DBNull.Value, out object dataOut));
        Assert.Equal(new object[] { "" }, (object[])dataOut);

        Assert.Equal(0, bridge.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out string error));
        Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
        Assert.Equal(1, bridge.EjecutarSQL(new object[] { "" }, out _, out error));
        Assert.Equal("La sentencia SQL esta vacia", error);

        bridge.BuscarPathProgramaArreglo(new object[] { "p1", "p2" }, "-x", "A", "ana", out dataOut);
        Assert.Equal(new object[] { "p1 -x", "p2 -x" }, (object[])dataOut);
        Assert.Equal(2, bridge.GenerarRMT(new object[] { 1, 2 }));
        Assert.True(Math.Abs((bridge.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
        bridge.ActualizarSalidas("P01");
        bridge.AsignaEmpresa(new object[] { "E01" });
    }

    [Fact]
    public void LostSessionIsRebuiltByTheCallsThatReconnect()
    {
        using var server = new StandInServer();
        var reader = server.LoggedIn();
        var sql = server.LoggedIn();
        var generic = server.LoggedIn();
        // The restart drops every session and every stored row, while the three bridges keep their
        // old channels.
        server.Dispose();
        server.Start("secreto");

        object owner = null, parameters = DBNull.Value;
        server.LoggedIn().AS_ApplyUpdates("clientes", new object[] { "a" }, -1, out _, ref owner);
        // reader is expected to log in again by itself and then see the row written after the
        // restart.
        Assert.Equal(new object[] { "a" }, (object[])reader.AS_GetRecords("clientes", -1, out _, 0, "", ref parameters, ref owner));
        Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT 1" }, out _, out _));
        // generic is expected not to reconnect; instead the bridge reports the lost session with
        // its own inactivity message.
        var inactive = Assert.Throws<COMException>(() => generic.Generic(DBNull.Value, out _));
        Assert.Contains("El tiempo de inactividad ha sido superado", inactive.Message);

        server.Dispose();
        // Under the new password, reader's automatic login with secreto fails, and the server's
        // login error becomes the exception message.
        server.Start("otra");
        var refused = Assert.Throws<COMException>(() => reader.AS_GetRecords("clientes", -1, out _, 0, "", ref parameters, ref owner));
        Assert.Equal("Usuario o clave incorrectos", refused.Message);
    }

    [Fact]
    public void ServerFaultsBecomeComExceptions()
    {
        using var server = new StandInServer();
        var bridge = server.Connect();
        object owner = null, parameters = DBNull.Value;
        // The login check fails before any provider lookup, so the unknown provider clientes is
        // not reported here.
        var fault = Assert.Throws<COMException>(() => bridge.AS_GetRecords("clientes", -1, out _, 0, "", ref parameters, ref owner));
        Assert.Equal("La sesion no ha iniciado con ProgramLogin", fault.Message);
        bridge.ProgramLogin(new object[] { "ana", "secreto" }, out _, out _);
        fault = Assert.Throws<COMException>(() => bridge.AS_GetRecords("nadie", -1, out _, 0, "", ref parameters, ref owner));
        Assert.Equal("Proveedor desconocido: nadie", fault.Message);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        using var server = new StandInServer();
        var bridge = server.LoggedIn();
        bridge.Dispose();
        Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
    }
}
